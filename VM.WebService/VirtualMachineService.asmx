<%@ WebService Language="C#" Class="VirtualMachine.WebServersClass.VirtualMachineService" %>
