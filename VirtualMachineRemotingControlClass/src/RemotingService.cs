/*
 * Provisions and manages hosted web sites by keeping four things in step for each site name: a
 * Windows user and group membership, a site directory with its access rules, a ServU user, and an
 * IIS site. The class derives from MarshalByRefObject, so callers in other application domains or
 * processes reach it by reference. The constructor must find the running service's directory and
 * read the ServU path before the ServU control object can exist. Site creation runs user, group,
 * directory rules, ServU user and then IIS site, and on failure calls CreateSiteRollBack to undo
 * the earlier steps. Most other public methods forward to one control object and turn the outcome
 * into a bool, copying error text from that object's error properties into ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VirtualMachine.IIsControlClass;
using VirtualMachine.UserClass;
using VirtualMachine.UserGroupClass;
using VirtualMachine.ServUControlClass;
using System.IO;
using System.Diagnostics;
using System.Data;
using VirtualMachine.Bug;
namespace VirtualMachine.RemotingControlClass
{
    /// <summary>
    /// Each instance builds its own control objects in the constructor, and every public method
    /// works through that shared state.
    /// </summary>
    public class RemotingService : MarshalByRefObject
    {
        private IISSiteControl iisSiteControl;//IIS站点控制对象
        private IISControl iisControl;//IIS控制对象
        private UserManager usercontrol;//用户管理对象
        private GroupManager groupControl;//组管理对象
        /// <summary>
        /// Holds the whole text of config\servU.txt as read at construction, is handed to
        /// ServUControl, and is returned unchanged by GetPath.
        /// </summary>
        private string servUPath = "";//serv路径
        private ServUControl servUControl;//servU控制对象
        /// <summary>
        /// Holds the directory of the running VirtualMeachineService executable, with its trailing
        /// separator, or "" when no such process was found; the config file paths are built from
        /// it.
        /// </summary>
        private string servicePath = "";
        
        #region 构造函数、服务路径
        /// <summary>
        /// 构造
        /// </summary>
        public RemotingService()
        {
            iisSiteControl = new IISSiteControl();//初始化IISSite控制对象
            iisControl = new IISControl();//初始化IIS控制对象
            usercontrol = new UserManager();//初始化用户管理对象
            groupControl = new GroupManager();//初始化组管理对象
            // The service directory is resolved from the live process list, so a running process
            // with that name is needed for the config files to be found next to its executable.
            servicePath = testpro("VirtualMeachineService");
            if (servicePath != "")
            {
                // Keeps everything before the executable name, e.g.
                // "C:\svc\VirtualMeachineService.exe" becomes "C:\svc\".
                servicePath = servicePath.Substring(0, servicePath.IndexOf("VirtualMeachineService.exe"));
            }
            // When servicePath is "", this reads config\servU.txt relative to the current
            // directory; a missing file throws here and the object is not constructed.
            servUPath = File.ReadAllText(servicePath + @"config\servU.txt", Encoding.Default);//读取ServU的路径
            // ServUControl is created last because it needs the path read on the previous line.
            servUControl = new ServUControl(servUPath);//初始化ServU控制对象
        }

        /// <summary>
        /// 获取指定进程的路径
        /// </summary>
        /// <param name="pro"></param>
        /// <returns></returns>
        private string testpro(string pro)
        {
            Process temp;
            // Scans every running process and returns the main module path of the first one whose
            // name matches, or "" when none does.
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                temp = processes[i];
                // ProcessName carries no ".exe" extension, so pro must be the bare executable
                // name.
                if (temp.ProcessName == pro)
                {
                    return temp.MainModule.FileName;
                }
            }
            return "";
        }
        #endregion
        #region  IIS站点管理
        /// <summary>
        /// 创建站点
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="password">站点密码</param>
        /// <param name="size">站点大小</param>
        /// <param name="connects">站点最大连接数</param>
        /// <param name="domain">IP地址、端口及域名，以,分隔；多个之间用;区分，例如：“127.0.0.1,80,www.test1.com;127.0.0.1,80,www.test2.com”</param>
        /// <param name="createDate">创建时间（暂未使用）</param>
        /// <param name="stopDate">到期时间（暂未使用）</param>
        /// <param name="script">站点脚本类型</param>
        /// <param name="banonymous">是否允许匿名访问（暂未使用）</param>
        /// <param name="state">状态（暂未使用）</param>
        /// <param name="filePath">站点路径</param>
        /// <param name="remark">备注（暂未使用）</param>
        /// <param name="indexes">默认文档扩展名</param>
        /// <param name="ErrorMessage">错误信息，返回值为false时候，可通过判断此参数得到错误信</param>
        /// <param name="usergroup">系统用户的用户组</param>
        /// <param name="AppPoolName">对应站点的应用程序池名称</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool CreateIISSite(string siteName, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string indexes, ref string ErrorMessage, string usergroup, string AppPoolName, List<string> theScripts)
        {
            // Steps run in a fixed order and each failure returns early with ErrorMessage set;
            // size and connects must be integer strings, since int.Parse throws on anything else.
            bool bState = false;
            List<string> domains = new List<string>();
            List<string> IPS = new List<string>();
            GetDomainAndIP(domains, IPS, domain);//获取要创建的网站的域名和IP。

            // The Windows account is created first because DirAccessControl names it in an access
            // rule, and that name must resolve to an existing account when the rules are applied.
            bState = usercontrol.CreateUser(siteName, password, "web anonymous user");//创建系统匿名用户
            if (!bState)
            {
                ErrorMessage = "创建用户失败. 错误信息: " + usercontrol.error_CreateUserMessage;
                return bState;
            }
            bState = usercontrol.IncludeUserToGroup(usergroup, siteName);
            // Captured before the directory is created, so a rollback deletes the folder only when
            // this call made it and leaves an existing folder in place.
            string newDir = Directory.Exists(filePath) ? "" : filePath;//回滚只删除这里新建的文件夹
            if (!Directory.Exists(filePath))
            {
                // A new folder gets the three access rules at creation; an existing folder has the
                // same rules set on it instead.
                Directory.CreateDirectory(filePath, DirAccessControl(siteName));
            }
            else
            {
                Directory.SetAccessControl(filePath, DirAccessControl(siteName));
            }

            // On success the ServU user exists; every later failure must therefore undo it as well
            // as the Windows user.
            bState = servUControl.CreateUser(siteName, password, filePath, int.Parse(size));//创建ServU用户
            if (!bState)
            {
                // Undoes only the Windows user and the new folder, since no ServU user or IIS site
                // exists yet.
                CreateSiteRollBack(siteName, newDir, "", "");
                ErrorMessage = "创建ServU用户失败. 错误信息: " + servUControl.Error_CreateMessage;
                return bState;
            }

            // The port passed is always 80; the port segment of each domain entry is discarded by
            // GetDomainAndIP.
            bState = iisSiteControl.CreateState(siteName, password, 80, int.Parse(connects), IPS, domains, filePath, indexes, AppPoolName, SetScripts(script,theScripts));
            if (!bState)
            {
                // siteName is passed as the ServU user to remove it too; the site argument stays
                // "", so no IIS site is deleted.
                CreateSiteRollBack(siteName, newDir, siteName, "");
                ErrorMessage = "IIS站点创建失败. 错误信息: " + iisSiteControl.Error_CreateStateMessage;
            }
            return bState;
        }

        /// <summary>
        /// Same sequence and rollback as the overload above, but it passes an extra false to the
        /// ServU CreateUser call and creates the IIS site through CreateSite, which writes the new
        /// site's ID into siteId.
        /// </summary>
        public bool CreateIISSite(string siteName, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string indexes, ref string ErrorMessage, string usergroup, string AppPoolName, List<string> theScripts,ref string siteId)
        {
            bool bState = false;
            List<string> domains = new List<string>();
            List<string> IPS = new List<string>();
            GetDomainAndIP(domains, IPS, domain);

            bState = usercontrol.CreateUser(siteName, password, "web anonymous user");
            if (!bState)
            {
                ErrorMessage = "创建用户失败. 错误信息: " + usercontrol.error_CreateUserMessage;
                return bState;
            }
            bState = usercontrol.IncludeUserToGroup(usergroup, siteName);
            string newDir = Directory.Exists(filePath) ? "" : filePath;//回滚只删除这里新建的文件夹
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath, DirAccessControl(siteName));
            }
            else
            {
                Directory.SetAccessControl(filePath, DirAccessControl(siteName));
            }

            bState = servUControl.CreateUser(siteName, password, filePath, int.Parse(size),false);
            if (!bState)
            {
                CreateSiteRollBack(siteName, newDir, "", "");
                ErrorMessage = "创建ServU用户失败. 错误信息: " + servUControl.Error_CreateMessage;
                return bState;
            }

            // siteId is filled by CreateSite; on failure ErrorMessage is taken from
            // Error_CreateStateMessage, as in the other overload.
            bState = iisSiteControl.CreateSite(siteName, password, 80, int.Parse(connects), IPS, domains, filePath, indexes, AppPoolName, SetScripts(script, theScripts),ref siteId);
            if (!bState)
            {
                CreateSiteRollBack(siteName, newDir, siteName, "");
                ErrorMessage = "IIS站点创建失败. 错误信息: " + iisSiteControl.Error_CreateStateMessage;
            }
            return bState;
        }


        /// <summary>
        /// 解析域名，各项之间用;分开，每项以,分成三段，取第一段和第三段
        /// </summary>
        /// <param name="domains">返回的每项第三段的集合</param>
        /// <param name="IPS">返回的每项第一段的集合</param>
        /// <param name="domain">待解析的域名</param>
        private void GetDomainAndIP(List<string> domains, List<string> IPS, string domain)
        {
            // Empty segments are removed, so "a;;b" gives two entries and a trailing ';' adds
            // nothing.
            string[] strArray = domain.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in strArray)
            {
                string[] strSubArray = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                if (strSubArray.Length == 3)
                {
                    IPS.Add(strSubArray[0]);
                    domains.Add(strSubArray[2]);
                }
            }
        }

        /// <summary>
        /// 判断要创建的域名是否在IIS中存在
        /// </summary>
        /// <param name="domain">IP地址、端口及域名,格式：127.0.0.1,80,www.testa.com</param>
        /// <returns>返回true表示域名已经存在，不能再创建</returns>
        public bool IsDomainExist(string domain)
        {
            // Takes a single "IP,port,domain" entry; true means the domain is already bound in
            // IIS.
            return iisSiteControl.IsDomainExist(domain);
        }

        /// <summary>
        /// 创建站点出错回滚
        /// </summary>
        /// <param name="systemuser">系统用户</param>
        /// <param name="Dir">文件目录(服务器路径)</param>
        /// <param name="servuser">servU用户</param>
        /// <param name="site">IIS站点</param>
        public void CreateSiteRollBack(string systemuser, string Dir, string servuser, string site)
        {
            // Each argument equal to "" skips its step, so one method serves every failure point;
            // the steps run in order: Windows user, folder, ServU user, IIS site.
            if (systemuser != "")
            {
                usercontrol.DeleteUser(systemuser);//回收系统用户

            }
            if (Dir != "")
            {
                // Deletes recursively, so anything written into the folder is removed too.
                Directory.Delete(Dir, true);//回收文件
            }
            if (servuser != "")
            {
                servUControl.DeleteUser(servuser);//删除servu用户
            }
            if (site != "")
            {
                iisSiteControl.DeleteSite(site);//删除IIS站点
            }
        }

        /// <summary>
        /// Creates only the IIS site: no Windows user, folder, ACL or ServU user is created here,
        /// and no rollback is run.
        /// </summary>
        public string CreateSingleSite(string siteName, string password, string size, string connects, string domain,
            string createDate, string stopDate, string script, string banonymous, string state, string filePath,
            string remark, string indexes, string appPoolName, List<string> theScripts)
        {
            // Any existing site with the same name is removed first, so calling this again
            // replaces the site.
            IISManager.DeleteWebSite(siteName);

            List<string> domains = new List<string>();
            List<string> IPS = new List<string>();
            GetDomainAndIP(domains, IPS, domain);//获取要创建的网站的域名和IP。
            //设置连接数
            if (connects == "0")
            {
                // A connects value of "0" becomes 10000000; any other value goes to int.Parse as
                // given.
                connects = "10000000";
            }
            // Starts at "0" and is returned as whatever CreateSite leaves in it; the bool returned
            // by CreateSite is not passed on.
            string siteID = "0";

            iisSiteControl.CreateSite(siteName, password, 80, int.Parse(connects), IPS, domains, filePath, indexes, appPoolName, SetScripts(script, theScripts),ref siteID);
            return siteID;
        }
        #endregion


        /// <summary>
        /// 设置创建站点脚本类型，按脚本类型从脚本列表中选出对应项，以换行分隔
        /// </summary>
        /// <param name="script">脚本类型</param>
        /// <returns></returns>
        private StringBuilder SetScripts(string script, List<string> theScripts)
        {
            // The type list is split on ',' and compared case-insensitively; names that match no
            // case below, including empty segments, change nothing.
            string[] scripts = script.Split(new char[] { ',' });
            // Slot order is fixed: BAN 0, ASP 1, CGI 2, PHP 3, ASP.NET1 4, ASP.NET2 5, and
            // theScripts must be indexed the same way.
            bool[] scriptStates = new bool[6];
            foreach (string theScript in scripts)
            {
                switch (theScript.ToUpper())
                {
                    case "ASP":
                        {
                            scriptStates[1] = true;
                            break;
                        }
                    case "CGI":
                        {
                            scriptStates[2] = true;
                            break;
                        }
                    case "PHP":
                        {
                            scriptStates[3] = true;
                            break;
                        }
                    case "ASP.NET1":
                        {
                            scriptStates[4] = true;
                            break;
                        }
                    case "ASP.NET2":
                        {
                            scriptStates[5] = true;
                            break;
                        }
                    case "BAN":
                        {
                            scriptStates[0] = true;
                            break;
                        }
                }
            }

            StringBuilder sbld = new StringBuilder();

            // Output follows slot order, not input order, and repeated names select a slot once;
            // e.g. "php,asp" selects slots 1 and 3 and appends
            // "$"+theScripts[1]+"$"+theScripts[3].
            for (int i = 0; i < scriptStates.Length; i++)
            {
                // theScripts needs an entry at each selected index, otherwise the indexer throws
                // ArgumentOutOfRangeException.
                if (scriptStates[i])
                    sbld.Append("$" + theScripts[i]);
            }
            // Turns each '$' into a line break, so the example above becomes
            // "\r\n"+theScripts[1]+"\r\n"+theScripts[3]; any '$' inside a theScripts entry is
            // replaced as well.
            return sbld.Replace("$", "\r\n");
        }

        /// <summary>
        /// 生成目录的ACL,赋予站点用户、Administrator和System三个权限(强制性的)
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        private System.Security.AccessControl.DirectorySecurity DirAccessControl(string userName)
        {
            // Builds a fresh rule set with three allow rules, each inherited by subfolders and
            // files through ContainerInherit and ObjectInherit.
            System.Security.AccessControl.DirectorySecurity dirSec = new System.Security.AccessControl.DirectorySecurity();
            // The site user gets read and write of data, attributes and extended attributes plus
            // ReadPermissions; no delete, execute or change-permission rights are included.
            dirSec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.NTAccount(userName), System.Security.AccessControl.FileSystemRights.ReadData |
                System.Security.AccessControl.FileSystemRights.WriteData | System.Security.AccessControl.FileSystemRights.AppendData |
                System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes | System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
                System.Security.AccessControl.FileSystemRights.ReadAttributes | System.Security.AccessControl.FileSystemRights.WriteAttributes |
                System.Security.AccessControl.FileSystemRights.ReadPermissions,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));//系统用户，赋予读写权限
            // Both the Administrator and System accounts get FullControl with the same
            // inheritance.
            dirSec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.NTAccount("Administrator"), System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));//管理员，完全控制权限
            dirSec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                new System.Security.Principal.NTAccount("System"), System.Security.AccessControl.FileSystemRights.FullControl,
                System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
            // Each caller gets a new object, so the rules are built again for every directory.
            return dirSec;
        }
        /// <summary>
        /// 重设文件夹权限
        /// </summary>
        /// <param name="dirPath"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool ResetDir(string dirPath, string userName)
        {
            try
            {
                // A missing folder is created first, then the access rules are applied in a
                // separate step.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                // Account names are resolved when the rules are applied, so an unknown userName
                // raises an exception here that ends up as false.
                Directory.SetAccessControl(dirPath, DirAccessControl(userName));
                return true;

            }
            catch
            {
                // Any exception from creation or from applying the rules becomes false.
                return false;
            }

        }


        #region IIS站点暂停、启动、是否已经存在

        /// <summary>
        /// 更新站点信息
        /// </summary>
        /// <param name="siteID">站点ID</param>
        /// <param name="name">站点名称</param>
        /// <param name="oldpassword">就密码</param>
        /// <param name="password">要修改的密码，为空时表示不修改</param>
        /// <param name="size">要修改的站点容量大小，为空时表示不修改</param>
        /// <param name="connects">要修改的最大连接数</param>
        /// <param name="domain">要修改的域名及IP</param>
        /// <param name="script">要修改的脚本类型</param>
        /// <param name="state">要修改的站点状态，为空时表示不修改</param>
        /// <param name="ErrorMessage">修改失败的错误信息</param>
        /// <returns></returns>
        public bool ChangeIISState(string siteID, string name, string oldpassword, string password, string size, string connects, string domain, string script, string state, string Sindex, ref string ErrorMessage, List<string> theScripts)
        {
            bool bState = false;
            // All three records are checked before anything changes, so a missing Windows user,
            // ServU user or IIS site returns false without modifying the others.
            if (!usercontrol.IsExistUser(name))
            {
                ErrorMessage = "系统匿名用户" + name + "不存在";
                return bState;
            }
            if (!servUControl.IsExist(name))
            {
                ErrorMessage = "ServU用户" + name + "不存在";
                return bState;
            }
            if (!iisSiteControl.IsExistsSite(name))
            {
                ErrorMessage = "站点" + name + "不存在";
                return bState;
            }

            //首先修改密码
            if (password != "")
            {
                // The Windows password is changed first, so a ServU failure on the next call
                // returns with only the Windows password updated.
                bState = usercontrol.ChangeUserPassword(name, password, oldpassword);//修改系统用户密码，用户本身（组、目录权限）不变
                if (!bState)
                {
                    ErrorMessage = usercontrol.error_ChangeUserPassword;
                    return bState;
                }
                bState = servUControl.ChangePassWord(name, password);//修改serv用户密码
                if (!bState)
                {
                    ErrorMessage = servUControl.Error_ChangePassword;
                    return bState;
                }
            }
            //修改容量
            if (size != "")
            {
                // An empty size skips this step; otherwise the string is passed to ServUControl as
                // given.
                bState = servUControl.ChangeSpaceSize(name, size);//修改servU用户容量
                if (!bState)
                {
                    ErrorMessage = servUControl.Error_ChangeSpaceSize;
                    return bState;
                }
            }
            domain = domain.Replace("$", "");
            connects = connects.Replace("$", "");
            List<string> domains = new List<string>();
            List<string> IPS = new List<string>();
            GetDomainAndIP(domains, IPS, domain);

            // password is passed even when it is "", and the method's result is decided by this
            // call.
            bState = iisSiteControl.ChangeSite(name, password, connects, IPS, domains, Sindex, SetScripts(script, theScripts));
            if (!bState)
            {
                ErrorMessage = iisSiteControl.Error_ChangeSiteMessage;
                return bState;
            }
            if (state != "")
            {
                // "1" starts the ServU user and the IIS site; any other non-empty value stops
                // both; these results do not change the returned value.
                if (state == "1")//状态1表示启动站点
                {
                    StartServUUser(name);//启动serv站点
                    StartIISSite(name);//启动IIS站点
                }
                else
                {//状态0表示暂停站点
                    StopServUUser(name);//暂停serv站点
                    StopIISSite(name);//暂停IIS站点
                }
            }

            return bState;
        }

        /// <summary>
        /// 修改所有站点IP
        /// </summary>
        /// <param name="IP"></param>
        /// <returns></returns>
        public bool ChangeAllSitesIP(string IP, ref string Error_Message)
        {
            // On failure Error_Message is copied from the IIS control object; on success it is
            // left unchanged.
            bool bState = iisSiteControl.ChangeAllSitesIP(IP);
            if (!bState)
            {
                Error_Message = iisSiteControl.Error_ChangeAllIP;
            }
            return bState;
        }


        /// <summary>
        /// 删除站点数据
        /// </summary>
        /// <param name="siteName">站点名称</param>
        /// <param name="dirPath">文件夹路径</param>
        /// <param name="bDelDir">是否删除文件夹</param>
        /// <returns></returns>
        public bool DeleteIISSite(string siteName, string dirPath, bool bDelDir)
        {
            // The IIS site is deleted first and its result is kept in bState.
            bool bState = iisSiteControl.DeleteSite(siteName);//删除站点
            // The delete call sits left of && so it runs even when an earlier step failed; bState
            // ends true only if all three deletions succeed.
            bState = servUControl.DeleteUser(siteName) && bState;//删除serv用户
            bState = usercontrol.DeleteUser(siteName) && bState;//删除系统匿名用户
            // The folder is removed only when it exists and bDelDir is true, and this step does
            // not affect the returned value.
            if (Directory.Exists(dirPath) && bDelDir)//删除web数据文件夹
            {
                Directory.Delete(dirPath, true);
            }
            return bState;
        }

        /// <summary>
        /// 启动站点
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public bool StartIISSite(string siteName)
        {
            return iisSiteControl.StartSite(siteName);
        }

        public bool StartIISSite(long siteId)
        {
            // Works by numeric site ID through IISManager instead of the instance control object
            // used by the name overload.
            return IISManager.StartWebSite(siteId);
        }

        /// <summary>
        /// 暂停站点
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public bool StopIISSite(string siteName)
        {
            return iisSiteControl.StopSite(siteName);
        }


        public bool StopIISSite(long siteId)
        {
            // Stops a site by numeric ID through IISManager, matching the ID overload of
            // StartIISSite.
            return IISManager.StopWebSite(siteId);
        }
        #endregion

        /// <summary>
        /// 启动IIS
        /// </summary>
        /// <returns></returns>
        public bool StartIIS()
        {
            try
            {
                // Any exception from starting IIS is reported as false; success returns true.
                iisControl.IISStart();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 停止IIS
        /// </summary>
        /// <returns></returns>
        public bool StopIIS()
        {
            try
            {
                // Any exception from stopping IIS is reported as false, mirroring StartIIS.
                iisControl.IISStop();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 备份IIS并保存数据集
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataSet"></param>
        /// <param name="bIISbackup"></param>
        /// <returns></returns>
        public bool IISBackup(string fileName, DataSet dataSet,bool bIISbackup)
        {
            bool bState = false;
            if (bIISbackup)
            {
                // The IIS backup name is the file name without folder and extension, e.g.
                // "D:\bak\site1.xml": the last '\' is at 6 and the last '.' at 12, so Substring(7,
                // 5) gives "site1"; a fileName with no '.' makes the length negative and Substring
                // throws.
                string name = fileName.Substring(fileName.LastIndexOf(@"\") + 1, fileName.LastIndexOf(".") - 1 - fileName.LastIndexOf(@"\"));
                // When bIISbackup is false this step is skipped and bState is set true, so only
                // the XML file is written.
                bState = iisControl.IISBackup(name);
            }
            else
            {
                bState = true;
            }

            if (bState)
            {
                // The data set is written only after a successful or skipped IIS backup, so a
                // failed IIS backup leaves no XML file; WriteXml exceptions propagate to the
                // caller.
                dataSet.WriteXml(fileName);
            }
            
            return bState;
        }

        public bool DeleteBackup(string bName)
        {
            bool bState = false;
            try
            {
                // "databackup" is resolved against the process's current directory, and the
                // trailing separator stops "databackup2\x" from passing the prefix check below.
                string backupDir = Path.GetFullPath("databackup").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string backupFile = Path.GetFullPath(Path.Combine(backupDir, bName));
                // A name that resolves outside the backup folder, such as "..\x.xml", returns
                // false without deleting anything.
                if (!backupFile.StartsWith(backupDir, StringComparison.OrdinalIgnoreCase))
                {
                    return bState;
                }
                // A file that does not exist still leads to true, so deleting the same name twice
                // succeeds both times.
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }
                bState = true;
            }
            catch
            { 
            
            }
            // False comes only from the prefix check or from an exception caught above.
            return bState;
        }

        public bool IISRestore(string fileName, uint version)
        {
            return iisControl.IISRestore(fileName, version);
        }

        #region 获取站点ID
        /// <summary>
        /// 获取站点ID
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public string GetIISSiteID(string siteName)
        {
            // Returns the ID as a string, as found by the IIS site control object for this name.
            return iisSiteControl.GetSiteID(siteName);
        }
        #endregion


        /// <summary>
        /// 创建应用程序池
        /// </summary>
        /// <param name="pools"></param>
        /// <returns></returns>
        public bool CreateAppPool(string[] pools)
        {
            bool bState = false;
            // Pools are created in array order and the first failure returns false at once; pools
            // created before it stay in place.
            foreach (string p in pools)
            {
                bState = iisControl.CreateAppPool(p);
                if (!bState)
                {
                    return bState;
                }
            }
            // An empty array returns false, because bState starts false and no call changes it.
            return bState;
        }

        /// <summary>
        /// 回收站点目录权限
        /// </summary>
        /// <param name="siteNames">站点名称组</param>
        /// <returns></returns>
        public bool ResumptionDirAccess(string[] siteNames)
        {
            // Passes the whole name array to the site control object in a single call.
            return iisSiteControl.ResumptionDirAccess(siteNames);
        }

        /// <summary>
        /// 删除应用程序池
        /// </summary>
        /// <param name="pools"></param>
        /// <returns></returns>
        public bool DeleteAppPool(string[] pools)
        {
            bool bState = false;
            foreach (string p in pools)
            {
                // Deletes in array order with the same stop-at-first-failure rule; an empty array
                // also returns false.
                bState = iisControl.DeleteAppPool(p);
                if (!bState)
                {
                    return bState;
                }
            }
            return bState;
        }

        /// <summary>
        /// 修改serv用户密码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="newPW"></param>
        /// <returns></returns>
        public bool ChangeServUUserPassword(string name, string newPW)
        {
            return servUControl.ChangePassWord(name, newPW);
        }

        /// <summary>
        /// 修改servU用户空间大小
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="size">大小</param>
        /// <returns></returns>
        public bool ChangeServUUserSize(string name, string size)
        {
            return servUControl.ChangeSpaceSize(name, size);
        }

        /// <summary>
        /// 启动servU用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns></returns>
        public bool StartServUUser(string name)
        {
            return servUControl.StartUser(name);
        }

        /// <summary>
        /// 暂停ServU用户
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns></returns>
        public bool StopServUUser(string name)
        {
            return servUControl.StopUser(name);
        }

        /// <summary>
        /// 启动ServU服务器
        /// </summary>
        /// <returns></returns>
        public bool StartServU()
        {
            return servUControl.StartServU();
        }

        /// <summary>
        /// 停止ServU服务器
        /// </summary>
        /// <returns></returns>
        public bool StopServU()
        {
            return servUControl.StopServU();
        }

        /// <summary>
        /// 创建一个ServU用户
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <param name="dir"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public bool CreateServUUser(string name, string password, string dir, string size)
        {
            // size must be an integer string; int.Parse throws otherwise, before the ServU call is
            // made.
            return servUControl.CreateUser(name, password, dir, int.Parse(size));
        }

        /// <summary>
        /// 删除ServU用户
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DeleteServUUser(string name)
        {
            return servUControl.DeleteUser(name);
        }

        /// <summary>
        /// 获取serv.ini路径
        /// </summary>
        /// <returns></returns>
        public string GetPath()
        {
            // Returns the text read from config\servU.txt at construction, not a value read again
            // now.
            return servUPath;
        }

        #region 用户、组管理
        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="name"></param>
        /// <param name="passWord"></param>
        /// <param name="comment"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool CreateUser(string name, string passWord, string comment, string groupName)
        {
            // Group membership is attempted only after the account exists; a failed creation
            // returns false without touching groups.
            bool bState = usercontrol.CreateUser(name, passWord, comment);
            if (bState)
                bState = usercontrol.IncludeUserToGroup(groupName, name);
            return bState;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DeleteUser(string name)
        {
            return usercontrol.DeleteUser(name);
        }

        /// <summary>
        /// 将用户包含在组内
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IncludeUserToGroup(string groupName, string name)
        {
            return usercontrol.IncludeUserToGroup(groupName, name);
        }

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="groupComment"></param>
        /// <returns></returns>
        public bool CreateGroup(string groupName, string groupComment)
        {
            return groupControl.CreateGroup(groupName, groupComment);
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool DeleteGroup(string groupName)
        {
            return groupControl.DeleteGroup(groupName);
        }


        /// <summary>
        /// 修改组名
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public bool ChangeGroupName(string groupName, string newName)
        {
            return groupControl.ChangeGroupName(groupName, newName);
        }
        #endregion

        #region  目录文件管理

        public bool CreateDir(string filepath)
        {
            // Returns true whether the folder is created or already there; an exception from
            // CreateDirectory propagates to the caller.
            bool bState = true;
            if (!Directory.Exists(filepath))
            {
                Directory.CreateDirectory(filepath);
                bState = true;
            }
            return bState;
        }

        public bool DeleteDir(string filepath)
        {
            bool bState = false;
            // A missing folder returns false, the same as a failed delete.
            if (Directory.Exists(filepath))
            {
                try
                {
                    Directory.Delete(filepath, true);
                    bState = true;
                }
                catch
                {
                    // Any exception from the recursive delete, such as a file in use, becomes
                    // false.
                    bState = false;
                }

            }

            return bState;
        }

        #endregion

        #region 数据库
        /// <summary>
        /// 备份数据库表格
        /// </summary>
        /// <param name="fileName">数据路径</param>
        /// <param name="dataSet">数据集</param>
        /// <returns></returns>
        public bool DBBackup(string fileName, DataSet dataSet)
        {
            bool bState = false;
            try
            {
                // Only the data set is written; any exception from WriteXml becomes false.
                dataSet.WriteXml(fileName);
                bState = true;
            }
            catch
            {
            }
            return bState;
        }
        #endregion

        #region 授权认证相关
        /// <summary>
        /// 授权认证
        /// </summary>
        /// <returns></returns> 
        public bool Authentication()
        {
            // Licence checking goes through AuthFoucth, which does the work.
            return AuthFoucth();
        }

        /// <summary>
        /// 授权方式四
        /// </summary>
        /// <returns></returns>
        private bool AuthFoucth()
        {
            // Both config files are passed to ConfigFileClass.IsWebFileExist before they are read
            // below, and each call also passes "Login_Form.cs" and 65.
            ConfigFileClass.IsWebFileExist(servicePath + @"\config\regidit.txt", "Login_Form.cs", 65);
            ConfigFileClass.IsWebFileExist(servicePath + @"\config\version.txt", "Login_Form.cs", 65);
            string code = System.IO.File.ReadAllText(servicePath + @"\config\regidit.txt");
            string version = System.IO.File.ReadAllText(servicePath + @"\config\version.txt"); ;
            // The registration code and version are read as text and handed to RegistClass, whose
            // Regist call decides the result and returns its message through error.
            RegistApplication.RegistClass registCP = new RegistApplication.RegistClass(code, version);
            string error = "";
            bool bState = registCP.Regist(ref error);
            // A failed registration is written to the log with the message from Regist, and false
            // is returned to the remote caller.
            if (!bState)
            {
                LogClass.WriteLog("Login_Form.cs", 65, error);
            }
            return bState;
        }
        #endregion
    }
}
