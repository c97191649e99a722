/*
 * Runs setup and removal of the hosting system through the .NET installer framework. Install first
 * repeats the .NET and IIS checks until they pass or the user gives up. It then enables the
 * ASP.NET 2.0 extension, sets permissions on the framework folder, deletes a desktop shortcut and
 * places the default database. Uninstall stops the Windows service and removes the IIS sites, user
 * accounts and application pool by name. Commit and Rollback add nothing to the base behaviour.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Collections.Generic;
using VirtualMachine.IIsControlClass;
using VirtualMachine.UserClass;
using System.Windows.Forms;
using System.IO;
namespace VirtualMachine.StupClass
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil or a setup project's custom actions find and run this
    /// class.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class VirtualMachineInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created in the constructor and used only by Install.
        /// </summary>
        private StupEnvironmentTestClass TestStup;
        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {

                components.Dispose();

            }

            base.Dispose(disposing);

        }

        private void InitializeComponent()
        {
 
            this.components = new System.ComponentModel.Container();
 
        }

        public VirtualMachineInstaller()
        {
            InitializeComponent();

            TestStup = new StupEnvironmentTestClass();
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);

            
        }

        /// <summary>
        /// 移动默认数据库
        /// </summary>
        private void movedbfile()
        {
            // The installer framework supplies the installing assembly's full path under
            // "assemblypath". Example: "D:\VM\StupClass.dll" gives the folder "D:\VM", the source
            // "D:\VM\configbackup\VirtualMeachine.mdb" and the target folder
            // "D:\VM\VM.WebService\dbfile". Under any other file name, IndexOf returns -1 and
            // Remove throws.
            string path = Context.Parameters["assemblypath"];
            path = path.Remove(path.IndexOf("\\StupClass.dll"));
            string dbpath = path + "\\configbackup\\VirtualMeachine.mdb";
            path = path + "\\VM.WebService\\dbfile";
            // The copy happens only when no database exists at the target yet, so the data from an
            // earlier install is kept.
            if (!File.Exists(path + "\\VirtualMeachine.mdb"))
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                
                    File.Copy(dbpath, path + "\\VirtualMeachine.mdb", true);
                
            }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
             
            // Yes repeats the check and No throws. An exception from Install makes the installer
            // framework stop and roll back the installation.
            while (!TestStup.TestDotnet())
            {
                DialogResult dr = MessageBox.Show("系统检测到你没装 .Net 2.0,是否重新检测？", "系统检测", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    throw new Exception( "即将退出安装");
                }
            }

            // IIS must be found running before StartASPNET2 reads and writes the IIS metabase.
            while (!TestStup.TestIIS())
            {
                DialogResult dr = MessageBox.Show("系统检测到你没装 IIS,是否重新检测？", "系统检测", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No) {
                    throw new Exception( "即将退出安装");
                }
               
            }

            // A false result only warns the user, who is asked to enable the extension by hand,
            // and the install goes on. An exception from StartASPNET2 is not caught and ends the
            // install.
            if (!this.TestStup.StartASPNET2())
            {
                MessageBox.Show("程序无法启动IIS Web服务扩展里的 ASP.NET v2.0.50727,请手工启动。");
            }

            try
            {
                // Writes the new descriptor's rules to the framework folder. Any failure, such as
                // an account name that does not resolve or missing rights, is shown and the
                // install continues.
                System.IO.Directory.SetAccessControl("C:\\WINDOWS\\Microsoft.NET", this.TestStup.DirAccessControl());
            }
            catch (Exception ex)
            {
                MessageBox.Show("系统无法对C:\\WINDOWS\\Microsoft.NET文件夹设置权限。错误信息：" + ex.Message);
            }

            if(File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)+"\\虚拟主机管理系统 Web.lnk"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\虚拟主机管理系统 Web.lnk");
            }
            movedbfile();
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            ServiceController sc;

            try
            {
                // The service may not exist, and the empty catch lets uninstall continue. Stop
                // only requests the stop and does not wait for the service to finish.
                sc = new ServiceController("VirtualMachineService");
                if (sc.Status.Equals(ServiceControllerStatus.Running))
                {
                    sc.Stop();
                }
            }
            catch { }

            VirtualMachine.IIsControlClass.IISSiteControl ic = new VirtualMachine.IIsControlClass.IISSiteControl();
            ic.DeleteSite("VMWebService");
            ic.DeleteSite("VMWebClient");

            VirtualMachine.UserClass.UserManager mu = new VirtualMachine.UserClass.UserManager();
            mu.DeleteUser("vmhost");
            mu.DeleteUser("fwhost");

            // The pool is checked for before it is deleted. The sites and users above are deleted
            // without such a check.
            if (VirtualMachine.IIsControlClass.IISManager.IsExistsAppPool("vmAppPool"))
            {
                IISManager.DeleteAppPool("vmAppPool");
            }
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

    }
}
