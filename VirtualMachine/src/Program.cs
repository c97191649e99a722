/*
 * Runs the Windows Forms message loop on one CreateMySQL_Form, given a fresh
 * VirtualMachineService, until that form closes.
 */
namespace VirtualMachine
{
    using System;
    using System.Windows.Forms;
    using VirtualMachine.VMWeb;

    static class Program
    {
        /// <summary>
        /// 打开创建MySQL数据库窗口; 参数: 用户ID (缺省 "0")
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new CreateMySQL_Form(new VirtualMachineService(), args.Length > 0 ? args[0] : "0"));
        }
    }
}
