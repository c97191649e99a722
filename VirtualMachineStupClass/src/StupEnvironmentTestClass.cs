/*
 * Probes the local machine for the installer's prerequisites and prepares two of them. IIS and the
 * two database servers count as present when a process with a given name is running. The .NET
 * check looks for a system DLL plus a registry key, and the port check makes a real TCP
 * connection. StartASPNET2 reads and rewrites the IIS metabase through ADSI. DirAccessControl only
 * builds a security descriptor, which the caller must apply itself. The class keeps no state, so
 * its methods can be called in any order.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.IO;
using System.Security.Principal;
using System.Net.Sockets;
namespace VirtualMachine.StupClass
{
    /// <summary>
    /// 测试安装时的环境
    /// </summary>
    internal class StupEnvironmentTestClass
    {
        public StupEnvironmentTestClass()
        {
        }
        /// <summary>
        /// Scans every running process and compares ProcessName exactly and case-sensitively.
        /// ProcessName carries no ".exe", so "inetinfo" matches inetinfo.exe. Returns true on the
        /// first match, and false when nothing matches.
        /// </summary>
        private bool IsProcessRunning(string pro)
        {


            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.ProcessName == pro)
                {
                    return true;
                }
            }
            return false;
        }

        public bool StartASPNET2()
        {
            DirectoryEntry de = new DirectoryEntry("IIS://localhost/W3SVC/INFO");
            // Unboxing straight to int throws if the property is missing or not an integer. The
            // DirectoryEntry throws if the IIS ADSI provider is unavailable. Nothing here catches
            // either exception.
            int Version = (int)de.Properties["MajorIISVersionNumber"].Value;
            de.Close();
            // IIS 5 and earlier have no Web service extension list, so there is nothing to change
            // and the method reports success.
            if (Version <= 5)
            {//是iis5或以下
                return true;
            }
            DirectoryEntry des = new DirectoryEntry("IIS://localhost/W3SVC");
            PropertyValueCollection pvc = des.Properties["WebSvcExtRestrictionList"];
            // Only the first entry whose text contains the version string is replaced and
            // committed. If no entry matches, nothing is written and false is returned, which the
            // installer turns into a request for a manual step.
            for (int i = 0; i < pvc.Count; i++)
            {
                if (pvc[i].ToString().Contains("v2.0.50727"))
                {
                    pvc[i] = "1,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,0,ASP.NET v2.0.50727,ASP.NET v2.0.50727";
                    des.CommitChanges();
                    des.Close();
                    return true;
                }
            }
            des.Close();
            return false;
        }
        /// <summary>
        /// 生成目录访问权限
        /// </summary>
        public DirectorySecurity DirAccessControl()
        {
            // Every rule below is an Allow rule with container and object inheritance, so it
            // reaches all subfolders and files once the caller applies the descriptor. Nothing
            // here touches the disk.
            DirectorySecurity Sec = new DirectorySecurity();

            Sec.AddAccessRule(new FileSystemAccessRule(new NTAccount("Users"), FileSystemRights.ReadAndExecute,
               InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
               AccessControlType.Allow));

            // Power Users may read the framework's files but not change them.
            Sec.AddAccessRule(new FileSystemAccessRule(new NTAccount("Power Users"),
                FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes |
                FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            // NTAccount names are resolved to SIDs as each rule is added. An account name that does
            // not exist makes AddAccessRule throw.
            Sec.AddAccessRule(new FileSystemAccessRule(new NTAccount("Administrator"),
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            Sec.AddAccessRule(new FileSystemAccessRule(new NTAccount("System"),
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            return Sec;
        }

       
        /// <summary>
        /// 测试端口
        /// </summary>
        public bool TestPort(string ip, int port)
        {
            // IPv4 TCP socket. Connect(string, int) accepts a host name as well as a literal
            // address and blocks until the attempt succeeds or fails.
            System.Net.Sockets.Socket testSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

            try
            {
               testSocket.Connect(ip, port);
            }
            catch
            {
                // Any failure, whether a refused connection, a bad address or an unresolved name,
                // is reported as the port being unreachable.
                if (testSocket != null)
                    testSocket.Close();

                return false;

            }

            // The socket is closed as soon as the connection is made, because only reachability is
            // being tested.
            if (testSocket.Connected)
            {
                testSocket.Close();

                return true;
            }
            else
                return false;
           
           
        }
        
        /// <summary>
        /// 测试IIS
        /// </summary>
        /// <returns></returns>
        public bool TestIIS()
        {
            // Only a running IIS process counts, so IIS that is installed but stopped reports
            // false.
            return IsProcessRunning("inetinfo");
        }

        /// <summary>
        /// 测试Microsoft SQL SERVER
        /// </summary>
        /// <returns></returns>
        public bool TestMsSQL()
        {
           return IsProcessRunning("sqlservr");
        }

        /// <summary>
        /// 测试MySQL
        /// </summary>
        /// <returns></returns>
        public bool TestMySQL()
        {
            // Only the "mysqld-nt" process name is checked, so a server running under another
            // executable name reports false.
            return IsProcessRunning("mysqld-nt");
        }
        /// <summary>
        /// 测试.Net是否安装
        /// </summary>
        /// <returns></returns>
        public bool TestDotnet()
        {
            // Both the MSCOREE.DLL shim in the system directory and the .NETFramework key under
            // HKLM must exist. Registry key names are case-insensitive, so the lowercase path
            // works. No version is read.
            bool flag = false;
            if (File.Exists(Environment.SystemDirectory + "\\MSCOREE.DLL"))
            {
                RegistryKey rk = Registry.LocalMachine;
                rk = rk.OpenSubKey("software\\microsoft\\.netframework");
                if (rk != null)
                {
                    flag = true;
                    rk.Close();
                }
            }
            return flag;
        }
    }
}
