using System;
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace VirtualMachine.WebServersClass
{
    /// <summary>
    ///VirtualMachineService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]

    

    public class VirtualMachineService:System.Web.Services.WebService
    {
        //数据库操作类的对象
        DBControlClass.DBFunctionClass dbFoc = null;
        /// <summary>
        /// Wraps Config/SystemConfig.xml; it supplies the web, database and MySQL folders, the Sa
        /// and root passwords, the group name, the script list and the other settings read below.
        /// </summary>
        XMLControlClass.XMLControl xmlDoc = null;

        /// <summary>
        /// Both data files are resolved with Server.MapPath relative to the application, so the
        /// paths follow the deployment folder; the Access file is addressed through the Jet 4.0 OLE
        /// DB provider.
        /// </summary>
        public VirtualMachineService()
        {
            //数据库实例化对象
            dbFoc = new DBControlClass.DBFunctionClass("Provider=Microsoft.Jet.OleDb.4.0;Data Source=" + Server.MapPath("dbfile//VirtualMeachine.mdb"));
            xmlDoc = new XMLControlClass.XMLControl(Server.MapPath("Config//SystemConfig.xml"));
        }




        #region 登入信息函数
        //用户登入
        [WebMethod(Description = "登入")]
        public bool Login(string name, string password, ref string uid)
        {
            bool b_Login = false;
            // The caller's address from REMOTE_ADDR goes to dbFoc.UserLogin along with the
            // credentials.
            string clientip = Context.Request.ServerVariables["REMOTE_ADDR"].ToString();
            // uid is a ref parameter that dbFoc.UserLogin fills on success and that the caller
            // then passes back to the other methods as the acting user.
            b_Login = dbFoc.UserLogin(name, password, clientip, ref uid);
            if (!b_Login)
            {
                string e = " 登录失败.  Exception: " + dbFoc.Error_UserLogin;
                // Failed logins are logged under user "0" because no valid uid exists yet; the
                // text includes dbFoc.Error_UserLogin.
                dbFoc.CreateLog("系统日志", "0", DateTime.Now.ToLocalTime().ToString(), e);
                // On failure uid is reset to "0", so a caller never keeps a value that dbFoc may
                // have partly set.
                uid = "0";
            }
            else
            {
                string meg = name + " 成功登录.";
                dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            }
            return b_Login;
        }


        //修改信用户密码 
        [WebMethod(Description = "修改用户密码")]
        public bool ChangePassword(string newpassword, string oldpassword, string uid)
        {
            bool b_ChangePassword = false;
            b_ChangePassword = dbFoc.ChangePassword(newpassword, oldpassword, uid);
            // The message starts as the success text and is replaced only on failure, so one
            // CreateLog call covers both outcomes; most methods below follow this pattern.
            string meg = "修改密码成功";
            if (!b_ChangePassword)
            {
                meg = "修改密码失败.  错误信息: " + dbFoc.Error_ChangePW;
            }
            dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return b_ChangePassword;
        }

        //获得用户列表
        [WebMethod(Description = "获取用户列表")]
        public System.Data.DataSet GetUsers()
        {
            // Returns dbFoc's dataset unchanged, with no logging.
            return dbFoc.GetUsers();
        }

        //删除用户
        [WebMethod(Description = "删除管理员用户")]
        public bool DeleteUser(string MID, string uid)
        {
            bool b = false;
            // MID is the account being deleted, while uid is only the acting user recorded in the
            // log.
            b = dbFoc.DeleteUser(MID);
            string meg = "删除管理员用户成功";
            if (!b)
            {
                meg = "用户删除失败 错误信息：" + dbFoc.Error_DeleteUser;
            }
            dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return b;
        }


        //创建用户
        [WebMethod(Description = "创建用户")]
        public bool CreateUser(string rname, string name, string password, string phone, string Email, string Address, string CreateDate, string LastLoginIP, string remark, string uid)
        {
            bool success = false;
            //检验是否重名
            if (dbFoc.CheckUserExist(rname))
            {
                // The duplicate check uses rname, not name; on a match the method logs and returns
                // false before dbFoc.CreateUser is reached.
                dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), "ID为" + uid + " 的用户创建" + name + "用户失败,该用户已经存在.");
                return success;
            }
            // CreateDate and LastLoginIP arrive from the caller as strings and are passed on as
            // given.
            success = dbFoc.CreateUser(rname, name, password, phone, Email, Address, CreateDate, LastLoginIP, remark);
            string meg = "用户创建成功";
            if (!success)
            {
                meg = "用户创建失败  错误信息: " + dbFoc.Error_CreateUser;
            }
            dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //修改用户信息
        [WebMethod(Description = "修改用户信息")]
        public bool ChangeUserInfo(string ID, string rname, string name, string password, string phone, string Email, string address, string remark, string uid)
        {
            bool success = false;
            // ID selects the account being edited, and uid only labels the log entry.
            success = dbFoc.ChangeUserInfo(ID, rname, name, password, phone, Email, address, remark);
            string meg = "ID为" + ID + "用户的信息被修改成功";
            if (!success)
            {
                meg = "ID为" + ID + "用户的信息被修改失败.  错误信息: " + dbFoc.Error_ChangeUserInfo;
            }
            dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }


        #endregion



        #region 网站操作函数

        //站点类别
        [WebMethod(Description = "创建站点")]
        public bool CreateIISSite(string MID, string name, string password, string size, string connects, string domain,
                                string createDate, string stopDate, string script, string banonymous, string state, string Sindexes, string remark, ref string Return_Error_Message)
        {
            // Checks the input, reserves a pool slot, creates the site through RemoteService, and
            // then writes the local record. Each failure after the pool count is raised lowers it
            // again.
            bool success = false;

            //检查备注字符串的长度是否大于250
            if (remark.Length > 250 || Sindexes.Length > 250)
            {
                // A remark or default-document string longer than 250 characters rejects the
                // request before anything is created; for example, a 251-character remark returns
                // false here.
                Return_Error_Message = "创建" + name + "站点失败.  错误信息: 输入的 备注或默认文档的字符串得长度过长. 字符串长度不得长于250个字";
                dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                return success;
            }
            //检查名称是否重复
            if (dbFoc.CheckSiteExist(name) || dbFoc.CheckDBExist(name))
            {
                // A site name must be free in both the site and the database tables, because
                // CreateDateBase checks the same pair and the name is also used for server-side
                // accounts.
                Return_Error_Message = "创建" + name + "站点失败.  错误信息: 该用户已经存在,或以存在该ServU用户.";
                dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                return success;
            }

            //检查所需绑定的域名
            string[] arrayDomain = domain.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string dm in arrayDomain)
            {
                // A true result from dbFoc.CheckDomain counts as "domain already bound".
                success = dbFoc.CheckDomain(dm);
                if (success)
                {
                    Return_Error_Message = "创建" + name + "站点失败.  错误信息: " + "绑定域名" + dm + "以被占用";
                    dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    // success is true at this point, so !success returns false; the first taken
                    // domain stops the request while nothing has been created yet.
                    return !success;
                }
            }

            //首先获取空闲的应用池
            DataRow AppPoolRow = dbFoc.GetAppPool();
            //如果没有获取到应用池，则重新创建一个应用池
            if (AppPoolRow == null)
            {
                // The new pool name is "vmAppPool" plus the current time text with spaces, hyphens
                // and colons removed. A time written as "yyyy-MM-dd HH:mm:ss" therefore adds 14
                // digits, and other separators such as '/' are kept.
                string newAppPoolName = "vmAppPool" + DateTime.Now.ToString().Replace(" ", "").Replace("-", "").Replace(":", "");

                // The pool row is written locally first and then read back with GetAppPool, so
                // AppPoolRow holds its AppPoolID and PName; this depends on GetAppPool returning
                // the row just inserted.
                success = dbFoc.CreateAppPool(newAppPoolName, "");
                if (!success)
                {
                    Return_Error_Message = "创建" + name + "站点失败.  错误信息: 数据库中创建进程池出错";
                    dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
                AppPoolRow = dbFoc.GetAppPool();

                // The server pool is created only after the local row exists; if the server step
                // fails, that row is deleted so the two sides still match.
                success = RemoteService.CreateAppPool(newAppPoolName);
                if (!success)
                {
                    dbFoc.DeleteAppPool(AppPoolRow["AppPoolID"].ToString());
                    Return_Error_Message = "创建" + name + "站点失败.  错误信息: 服务器创建进程池出错";
                    dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
            }

            //数据库中进程池计数增加. 服务器远程部分应该可以不变动
            int count = int.Parse(AppPoolRow["PCount"].ToString());
            // PCount is the number of sites assigned to the pool. It is raised before the site
            // exists and lowered on each failure path below, so a count of 3 becomes 4 and drops
            // back to 3 if IIS creation fails.
            count = count + 1;
            dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), count.ToString());



            #region 创建IIS 站点 部分

            ////得到Web站点得文件夹路径
            string WebFilePath = xmlDoc.GetWebFilePath() + @"\" + name;
            ////获得站点脚本权限.
            List<string> sc = xmlDoc.GetScripts();

            // Filled through ref by RemoteService.CreateIISSite with its error text.
            string returnerror = "";
            // A connection limit of "0" is sent to the server as "10000000", while
            // dbFoc.CreateIISSite below still stores the caller's "0".
            string dbconnect = connects;
            if (connects == "0")
                dbconnect = "10000000";


            // The config supplies the site folder (web root plus name), the group name and the
            // script list; the pool comes from AppPoolRow's PName.
            success = RemoteService.CreateIISSite(name, password, size, dbconnect, domain, createDate, stopDate, script, banonymous, state, WebFilePath, remark, Sindexes, ref returnerror, xmlDoc.GetGroupName(), AppPoolRow["PName"].ToString(), sc);
            // Stays "0" unless the remote creation succeeds and RemoteService.GetSiteID is asked
            // for the id by name.
            string siteID = "0";

            //创建站点
            if (success)
            {
                ////成功创建IIS站点后返回站点ID值用户给访问者设置权限.
                siteID = RemoteService.GetSiteID(name);
                //如果设定创建时就关闭网站，应该在这里关闭。
                if (state != "1")
                {
                    // A site whose requested state is anything other than "1" is created first and
                    // then stopped by name.
                    RemoteService.StopIISSite(name);
                }
            }
            else
            {
                // A remote failure returns the pool count to its old value before logging and
                // returning false.
                dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), (count - 1).ToString());
                Return_Error_Message = "创建" + name + "站点失败.  错误信息: " + returnerror;
                dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                return false;
            }
            #endregion

            #region 网站的信息写入数据库部分

            // success is always true here, because the failure branch has already returned; the
            // local record stores the server site id and the pool's AppPoolID.
            if (success)
                success = dbFoc.CreateIISSite(MID, siteID, name, password, size, connects, domain, createDate, stopDate, script, banonymous, state, WebFilePath, remark, Sindexes, AppPoolRow["AppPoolID"].ToString());
            //如果创建站点失败，则进程池的计数 减 一
            if (!success)
            {
                //如果失败，把增加后的进程池计数减一
                int c = count - 1;
                // If the local insert fails, the site still exists in IIS, but the pool count goes
                // back down.
                dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), c.ToString());
            }


            //-------------创建站点完成-----------
            string meg = "用户成功创建" + name + "站点";
            if (!success)
            {
                meg = "用户创建" + name + "站点失败.  错误信息: " + dbFoc.Error_CreateIISSite;
                // Return_Error_Message is set only on failure; on success it keeps whatever the
                // caller passed in.
                Return_Error_Message = meg;
            }
            dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            #endregion
            return success;
        }

        //还原数据库时 为还原数据库创建网站的方法
        [WebMethod(Description = "创建站点——还原专用")]
        public bool RCreateIISSite(string MID, string name, string password, string size, string connects, string domain,
                              string createDate, string stopDate, string script, string banonymous, string state, string Sindexes, string remark, ref string Return_Error_Message)
        {
            // Follows the CreateIISSite flow but skips the remark-length, duplicate-name and
            // domain checks. It also uses the RemoteService overload that returns the site id
            // through ref instead of a separate GetSiteID lookup.
            bool success = false;

            //首先获取空闲的应用池
            DataRow AppPoolRow = dbFoc.GetAppPool();
            //如果没有获取到应用池，则重新创建一个应用池
            if (AppPoolRow == null)
            {
                // Uses the same time-based pool naming as CreateIISSite, so two pools created
                // within the same second would get the same name.
                string newAppPoolName = "vmAppPool" + DateTime.Now.ToString().Replace(" ", "").Replace("-", "").Replace(":", "");

                success = dbFoc.CreateAppPool(newAppPoolName, "");
                if (!success)
                {
                    Return_Error_Message = "创建" + name + "站点失败.  错误信息: 数据库中创建进程池出错";
                    dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
                AppPoolRow = dbFoc.GetAppPool();

                success = RemoteService.CreateAppPool(newAppPoolName);
                if (!success)
                {
                    dbFoc.DeleteAppPool(AppPoolRow["AppPoolID"].ToString());
                    Return_Error_Message = "创建" + name + "站点失败.  错误信息: 服务器创建进程池出错";
                    dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
            }

            //数据库中进程池计数增加. 服务器远程部分应该可以不变动
            int count = int.Parse(AppPoolRow["PCount"].ToString());
            count = count + 1;
            dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), count.ToString());

            #region 创建IIS 站点 部分

            ////得到Web站点得文件夹路径
            string WebFilePath = xmlDoc.GetWebFilePath() + @"\" + name;
            ////获得站点脚本权限.
            List<string> sc = xmlDoc.GetScripts();

            string returnerror = "";
            string dbconnect = connects;
            // A limit of "0" again becomes "10000000" for the server only.
            if (connects == "0")
                dbconnect = "10000000";

            string siteID = "0";
            // siteID is filled through ref by this overload; it stays "0" if creation fails.
            success = RemoteService.CreateIISSite(name, password, size, dbconnect, domain, createDate, stopDate, script, banonymous, state, WebFilePath, remark, Sindexes, ref returnerror, xmlDoc.GetGroupName(), AppPoolRow["PName"].ToString(), sc, ref siteID);


            //创建站点
            if (success)
            {
                //如果设定创建时就关闭网站，应该在这里关闭。
                if (state != "1")
                {
                    // Stops by the numeric id returned above; long.Parse throws on text that is
                    // not a number.
                    RemoteService.StopIISSite(long.Parse(siteID), name);
                }
            }
            else
            {
                dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), (count - 1).ToString());
                Return_Error_Message = "创建" + name + "站点失败.  错误信息: " + returnerror;
                dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                return false;
            }
            #endregion

            #region 网站的信息写入数据库部分

            // As in CreateIISSite, success is always true here and the record is written with the
            // returned siteID.
            if (success)
                success = dbFoc.CreateIISSite(MID, siteID, name, password, size, connects, domain, createDate, stopDate, script, banonymous, state, WebFilePath, remark, Sindexes, AppPoolRow["AppPoolID"].ToString());
            //如果创建站点失败，则进程池的计数 减 一
            if (!success)
            {
                //如果失败，把增加后的进程池计数减一
                int c = count - 1;
                dbFoc.ChangeAppPoolCount(AppPoolRow["AppPoolID"].ToString(), c.ToString());
            }

            //-------------创建站点完成-----------
            string meg = "用户成功创建" + name + "站点";
            if (!success)
            {
                meg = "用户创建" + name + "站点失败.  错误信息: " + dbFoc.Error_CreateIISSite;
                Return_Error_Message = meg;
            }
            dbFoc.CreateLog("站点日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            #endregion
            return success;
        }

        //获取网站列表
        [WebMethod(Description = "获取站点列表")]
        public DataSet GetIISSite()
        {
            return dbFoc.GetIISSite();
        }

        //修改站点信息
        [WebMethod(Description = "修改站点信息")]
        public bool ChangeIISSiteInfo(string SID, string name, string password, string size, string connects, string domain, string stopDate, string script, string anonymous, string state, string Sindex, string remark, string uid, ref string Return_Error_Message)
        {
            // Sends the server only what differs from the stored record, and updates the local
            // record only after the server change succeeds.
            bool success = false;
            string returnerror = "";

            //根据SID 获取原网站的资料            
            DataRow DIIS = dbFoc.GetIISSingleSite(SID);
            // SiteID is the server-side id that RemoteService uses, while SID is the key of the
            // local record.
            string ID = DIIS["SiteID"].ToString();
            // Each field below is kept in a copy (sp, ss, sconnect, d, sd, statetemp) for the
            // local update. Only the value sent to RemoteService.ChangeIISSite is blanked or
            // marked when it equals the stored value.
            string sp = password;
            if (password == DIIS["SPassword"].ToString())
                password = "";
            string ss = size;
            if (size == DIIS["SSize"].ToString())
                size = "";
            string sconnect = connects;
            // An unchanged limit is sent with a trailing '$': "0" becomes "10000000$" and "50"
            // becomes "50$". A changed "0" is sent as "10000000" with no marker.
            if (connects == DIIS["SConnects"].ToString())
            {
                if (connects == "0")
                {
                    connects = "10000000";
                }
                connects = connects + "$";
            }
            else
            {
                if (connects == "0")
                    connects = "10000000";
            }
            string d = domain;
            // An unchanged domain is marked with '$' rather than blanked, for example
            // "a.com;b.com$".
            if (domain == DIIS["SDomain"].ToString())
                domain = domain + "$";
            string sd = script;
            if (script == DIIS["Script"].ToString())
                script = "";
            string statetemp = state;
            if (state == DIIS["SState"].ToString())
                state = "";

            List<string> sc = xmlDoc.GetScripts();
            // The stored password is sent alongside the new one, which is blank if it did not
            // change.
            success = RemoteService.ChangeIISSite(ID, name, DIIS["SPassword"].ToString(),
                                                    password, size, connects, domain, script,
                                                    state, Sindex, ref returnerror, sc);

            // The local record receives the caller's original values, not the blanked or marked
            // ones.
            if (success)
                success = dbFoc.ChangeIISSite(SID, name, sp, ss,
                                                sconnect, d, stopDate, sd,
                                                anonymous, statetemp, Sindex, remark);
            else
            {
                // A server failure returns its own error text and leaves the local record
                // untouched.
                Return_Error_Message = returnerror;
                dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), "用户修改" + name + "站点失败.   错误信息:" + Return_Error_Message);
                return success;
            }

            string meg = "用户修改" + name + "站点成功";
            if (!success)
            {
                meg = "用户修改" + name + "站点失败.   错误信息:" + dbFoc.Error_ChangeIISState;
            }
            else
                Return_Error_Message = "";
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //删除IIS 站点
        [WebMethod(Description = "删除IIS站点")]
        public bool DeleteIISState(string SID, string name, string uid)
        {
            // Removes the site from the server, adjusts or removes its pool, and then deletes the
            // local record.
            bool success = false;

            DataRow row = dbFoc.GetIISSingleSite(SID);
            // An unknown SID returns false without any server call or log entry.
            if (row == null) return success;

            // true is passed to RemoteService.DeleteIISSite along with the stored folder path;
            // RDeleteIISState passes false for the same argument.
            bool isdir = true;
            success = RemoteService.DeleteIISSite(name, row["SFilePath"].ToString(), isdir);

            // A failed server delete is only logged; pool and record cleanup still run, and
            // success is overwritten further down.
            if (!success)
            {
                dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), "删除" + name + "站点时出错");
            }

            //----------------------------------删除应用池部分--------
            //数据库中删除应用池
            DataRow appPoolRow = dbFoc.GetSingleAppPool(row["AppPoolID"].ToString());
            // A site whose pool row is missing skips the pool step.
            if (appPoolRow != null)
            {
                // With a count of 1 or less, the pool is removed from the database and from the
                // server; otherwise the count drops by one, so 4 becomes 3.
                int count = int.Parse(appPoolRow["PCount"].ToString());
                //如果进程池中净计数为1 则删除改进程池
                if (count <= 1)
                {
                    dbFoc.DeleteAppPool(appPoolRow["AppPoolID"].ToString());
                    success = RemoteService.DeleteAppPool(appPoolRow["PName"].ToString());
                    if (!success)
                    {
                        dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), "删除" + name + "站点的应用池" + appPoolRow["PName"].ToString() + "时出错");
                    }
                }
                else
                {
                    count -= 1;
                    dbFoc.ChangeAppPoolCount(appPoolRow["AppPoolID"].ToString(), count.ToString());
                }
            }
            //----------------------------------删除应用池部分结束----

            success = dbFoc.DeleteIISSite(SID);
            // The returned result depends only on dbFoc.DeleteIISSite.
            string meg = "ID为" + uid + " 的用户删除" + name + "站点成功";
            if (!success)
            {
                meg = "ID为" + uid + " 的用户删除" + name + "站点失败.  错误信息: " + dbFoc.Error_DeleteIISSite;
            }
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }


        [WebMethod(Description = "删除站点——还原专用")]
        public bool RDeleteIISState(string SID, string name, string filepath)
        {
            // Deletes the local record first and ignores its result; the return value reflects
            // only the server call, and pool counts and logs are left untouched.
            dbFoc.DeleteIISSite(SID);
            bool IsDir = false;
            return RemoteService.DeleteIISSite(name, filepath, IsDir);
        }

        //启动用户网站
        [WebMethod(Description = "启动站点")]
        public bool StartIISSite(string name, string uid)
        {
            bool success = false;
            // The server is changed first; only after it succeeds is the stored state set to "1"
            // by site name.
            success = RemoteService.StartIISSite(name);
            string meg = "ID为" + uid + " 的用户启动" + name + "站点成功";
            if (!success)
            {
                meg = "ID为" + uid + " 的用户启动" + name + "站点失败";
                dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
                return success;
            }
            else
            {
                if (success)
                    success = dbFoc.ChangeIISSiteState(name, "1");
            }
            if (!success)
            {
                meg = "ID为" + uid + " 的用户启动" + name + "站点失败";
            }
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //停止用户网站
        [WebMethod(Description = "停止站点")]
        public bool StopIISSite(string name, string uid)
        {
            bool success = false;
            // Mirrors StartIISSite with state "0". The two failure messages tell whether the IIS
            // step or the database step failed.
            success = RemoteService.StopIISSite(name);
            string meg = "ID为" + uid + " 的用户停止" + name + "站点成功";
            if (!success)
            {
                meg = "ID为" + uid + " 的用户停止" + name + "站点失败. 未能停止IIS";
                dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
                return success;
            }
            else
            {
                if (success)
                    success = dbFoc.ChangeIISSiteState(name, "0");
            }
            //修改站点信息
            meg = "ID为" + uid + " 的用户停止" + name + "站点成功";
            if (!success)
            {
                meg = "ID为" + uid + " 的用户停止" + name + "站点失败. 未能修改 数据库";
            }
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }


        //修复IIS网站
        [WebMethod(Description = "站点修复")]
        public bool IISSiteMend(DataSet sites, bool bCreateUser, bool bReset, bool bResumption, bool bCreateSite)
        {
            // Repairs each row of the first table in the passed dataset, according to the flags,
            // and then optionally restores folder access for all of them together.
            bool bSuccess = false;
            // A null dataset returns false at once; only Tables[0] is read.
            if (sites == null)
            {
                return bSuccess;
            }


            // Sized to the row count; each loop pass fills one slot, so every row's SName is
            // collected whichever flags are set.
            string[] allnames = new string[sites.Tables[0].Rows.Count];
            int j = 0;
            #region 逐条站点修复
            // For each row the steps run in a fixed order: recreate the site, recreate the user,
            // reset the folder.
            foreach (DataRow sitesrow in sites.Tables[0].Rows)
            {
                //判定是否创建站点
                if (bCreateSite)
                {
                    DataRow appRow = dbFoc.GetSingleAppPool(sitesrow["AppPoolID"].ToString());
                    List<string> sc = xmlDoc.GetScripts();
                    // Recreates the site from the stored row values and its pool's PName, then
                    // writes the id returned by the server into the local record by SID.
                    string newSiteID = RemoteService.CreateSingleSite(sitesrow["SName"].ToString(), sitesrow["SPassword"].ToString(),
                                                            sitesrow["SSize"].ToString(), sitesrow["SConnects"].ToString(), sitesrow["SDomain"].ToString(), sitesrow["CreateDate"].ToString(),
                                                            sitesrow["StopDate"].ToString(), sitesrow["Script"].ToString(), sitesrow["BAnonymous"].ToString(),
                                                            sitesrow["SState"].ToString(), sitesrow["SFilePath"].ToString(), sitesrow["Remark"].ToString(), sitesrow["SIndex"].ToString(), appRow["PName"].ToString(), sc);
                    bSuccess = dbFoc.ChangeIISSiteID(sitesrow["SID"].ToString(), newSiteID);
                }
                //判定是否重建用户
                if (bCreateUser)
                {
                    // Deletes and then recreates the account, so an existing one is replaced; both
                    // results are ignored and bSuccess is simply set to true.
                    RemoteService.DeleteUser(sitesrow["SName"].ToString());
                    RemoteService.CreateUser(sitesrow["SName"].ToString(), sitesrow["SPassword"].ToString(), "站点修复时创建", xmlDoc.GetGroupName());
                    bSuccess = true;
                }

                //判定是否重置文件夹
                if (bReset)
                {
                    // Called with the stored folder path and the site name.
                    bSuccess = RemoteService.ResetDir(sitesrow["SFilePath"].ToString(), sitesrow["SName"].ToString());
                }
                allnames[j++] = sitesrow["SName"].ToString();
            }
            #endregion
            //判定是否恢复用户
            if (bResumption)
            {
                // Runs once, after the loop, over all collected names.
                bSuccess = RemoteService.ResumptionDirAccess(allnames);
            }
            // Returns whatever the last executed step set, so an earlier failure can be hidden by
            // a later success.
            return bSuccess;
        }
        #endregion

        #region 日志函数

        //获取所有日志
        [WebMethod(Description = "获取日志列表", CacheDuration = 60)]
        public DataSet GetLog()
        {
            // The attribute caches the response for 60 seconds, so new log entries can take up to
            // a minute to appear.
            return dbFoc.GetLog();
        }

        #endregion

        #region 数据库相关函数

        //MySQL 标识符加引号
        private static string QuoteMyIdentifier(string identifier)
        {
            // Puts backticks around the identifier and doubles any backtick inside it, with null
            // treated as empty; for example my`db becomes `my``db`.
            return "`" + (identifier ?? "").Replace("`", "``") + "`";
        }

        //MySQL 字符串加引号
        private static string QuoteMyString(string value)
        {
            // Puts single quotes around the value after MySqlHelper.EscapeString; null becomes ''.
            return "'" + MySqlHelper.EscapeString(value ?? "") + "'";
        }

        //创建msdb 用户
        private bool CreateMSDBUser(string name, string password, string MID)
        {
            // Creates a SQL Server login with sp_addlogin on the local default instance (server=.)
            // as Sa, using the Sa password from the config. The login later gets a same-named user
            // in the same-named database.
            bool success = false;
            //修改为服务允许Sa用户登入的方式.
            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword());
            SqlConnection conn = new SqlConnection(connstr);

            SqlCommand cmd = new SqlCommand("sp_addlogin", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter p1 = new SqlParameter("@loginame", name);
            SqlParameter p2 = new SqlParameter("@passwd ", password);
            cmd.Parameters.Add(p1);
            cmd.Parameters.Add(p2);
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                // Any exception becomes a log entry and a false return; the finally block closes
                // the connection on both paths.
                success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "创建MS servre数据库时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }

            return success;
        }

        //创建mydb 用户
        private bool CreateMYDBUser(string name, string password, string MID)
        {
            // Grants only USAGE on the database to name@'%' with the given password. Read and
            // write rights are granted later by StartMYDBUser.
            bool success = false;

            string strserver = "127.0.0.1";
            string strpwd = xmlDoc.GetRootPassword();

            // pooling=false makes each Close end the physical connection instead of returning it
            // to a pool.
            string connum = @"server=" + strserver + ";user id=" + "root" + "; password=" + strpwd + "; database=mysql; pooling=false";

            string fsqlcreate = "GRANT USAGE ON " + QuoteMyIdentifier(name) + ".* TO " + QuoteMyString(name) + "@'%' Identified by " + QuoteMyString(password) + "; ";
            string fflush = "FLUSH PRIVILEGES";
            using (MySqlConnection conn = new MySqlConnection(connum))
            {
                try
                {
                    MySqlCommand fCommand = new MySqlCommand(fsqlcreate, conn);
                    MySqlCommand flushCommand = new MySqlCommand(fflush, conn);
                    conn.Open();
                    fCommand.ExecuteNonQuery();
                    // FLUSH PRIVILEGES runs on the same connection, right after the grant.
                    flushCommand.ExecuteNonQuery();
                    success = true;

                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "创建My servre数据库时发生错误。 错误信息： " + myExc.Message);
                    success = false;
                }
                finally
                {
                    conn.Close();
                }
            }
            return success;
        }

        //检测msdb是否存在
        private bool MsDbExist(string name, string MID)
        {
            // Counts rows in master..sysdatabases with this name; one or more means the database
            // is attached.
            bool success = false;
            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword());
            SqlConnection conn = new SqlConnection(connstr);
            string tempst = "select   count(*)   from   master..sysdatabases   where   name=@name";
            SqlCommand cmd = new SqlCommand(tempst, conn);
            cmd.CommandType = CommandType.Text;
            // A null name is sent as DBNull, so the count is 0 and the result is false.
            cmd.Parameters.Add(new SqlParameter("@name", (object)name ?? DBNull.Value));
            try
            {
                conn.Open();
                int tempint = (int)cmd.ExecuteScalar();
                if (tempint >= 1)
                {
                    success = true;
                }
            }
            catch (Exception e)
            {
                // A query error is logged and reported as false, which callers cannot tell apart
                // from "not attached".
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "在检测数据库是否存在时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        //添加msdb用户到数据库
        private bool AddMsDbUser(string dbName, string MID)
        {
            // Connects with the database itself as the initial catalog and runs sp_adduser for the
            // login of the same name, because login, database and user all share one name here.
            bool success = false;

            //改为允许使用Sa权限登入
            SqlConnectionStringBuilder connstr = new SqlConnectionStringBuilder(string.Format("server=.;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword()));
            connstr.InitialCatalog = dbName;

            SqlConnection conn = new SqlConnection(connstr.ConnectionString);
            SqlCommand cmd = new SqlCommand("sp_adduser", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter p1 = new SqlParameter("@loginame", dbName);
            cmd.Parameters.Add(p1);

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "启动数据库时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        //添加msdb文件
        private bool AddMsDbFile(string dbName, string MID)
        {
            bool success = false;

            string DBFilePath = xmlDoc.GetDBFilePath();
            // Both name.mdf and name.LDF must exist in DBFilePath\name\; if either is missing, the
            // method logs and returns false without connecting.
            if (!File.Exists(DBFilePath + @"\" + dbName + @"\" + dbName + ".mdf")
                || !File.Exists(DBFilePath + @"\" + dbName + @"\" + dbName + ".LDF"))
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "附加数据库时未能检测到文件" + DBFilePath + @"\" + dbName + ".mdf或" + DBFilePath + @"\" + dbName + ".LDF");
                return success;
            }

            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword());


            SqlConnection conn = new SqlConnection(connstr);
            //添加存储过程处理
            SqlCommand cmd = new SqlCommand("sp_attach_db", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter d1 = new SqlParameter("@dbname", dbName);
            SqlParameter d2 = new SqlParameter("@filename1", DBFilePath + @"\" + dbName + @"\" + dbName + ".mdf");
            SqlParameter d3 = new SqlParameter("@filename2", DBFilePath + @"\" + dbName + @"\" + dbName + ".ldf");
            cmd.Parameters.Add(d1);
            cmd.Parameters.Add(d2);
            cmd.Parameters.Add(d3);
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "附加数据库时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        //删除msdb用户
        private bool DeleteMSDBUser(string name, string MID)
        {
            // Runs three steps on one master connection: drop the login, then, if the database is
            // still attached, end its sessions with p_killspid and detach it.
            bool success = false;

            //数据库连接语句
            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword());
            SqlConnection conn = new SqlConnection(connstr);



            //存储过程
            #region 删除登入用户
            SqlCommand cmd = new SqlCommand("sp_droplogin", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter d1 = new SqlParameter("@loginame", name);
            cmd.Parameters.Add(d1);
            #endregion


            #region 杀死数据库进程
            // p_killspid is the procedure that KillDBProcess creates in master, so it must exist
            // before this command can run.
            SqlCommand cmdkill = new SqlCommand("p_killspid", conn);
            cmdkill.CommandType = CommandType.StoredProcedure;
            SqlParameter k1 = new SqlParameter("@dbname", name);
            cmdkill.Parameters.Add(k1);
            #endregion

            #region 分离数据库
            SqlCommand detachCommand = new SqlCommand("sp_detach_db", conn);
            detachCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter dn1 = new SqlParameter("@dbname", name);
            detachCommand.Parameters.Add(dn1);
            #endregion

            try
            {
                conn.Open();

                cmd.ExecuteNonQuery();
                // MsDbExist opens its own connection; the kill and detach steps run only when the
                // database is attached.
                if (MsDbExist(name, MID))
                {
                    // Sessions are ended first, because sp_detach_db fails while the database is
                    // in use.
                    cmdkill.ExecuteNonQuery();
                    detachCommand.ExecuteNonQuery();
                }
                // Set to true even when the database was not attached and only the login was
                // dropped.
                success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "删除数据库时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }

            return success;
        }

        //删除mydb数据库
        private bool DeleteMYDB(string name, string MID)
        {
            bool bSuccess = false;


            //数据库连接语句
            string strserver = "127.0.0.1";

            string connum = @"server=" + strserver + ";user id=" + "root" + "; password=" + xmlDoc.GetRootPassword() + "; database=mysql; pooling=false";
            // Drops the whole database with its name quoted as an identifier; FLUSH PRIVILEGES
            // then runs on the same connection.
            string fsqldrop = "drop database " + QuoteMyIdentifier(name);
            string fflush = "FLUSH PRIVILEGES";

            using (MySqlConnection conn = new MySqlConnection(connum))
            {
                try
                {
                    MySqlCommand fCommand = new MySqlCommand(fsqldrop, conn);
                    MySqlCommand flushCommand = new MySqlCommand(fflush, conn);

                    conn.Open();
                    fCommand.ExecuteNonQuery();
                    flushCommand.ExecuteNonQuery();
                    bSuccess = true;
                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLongTimeString(), "删除MYSQL数据库失败.  错误信息：" + myExc.Message);

                }
                finally
                {
                    conn.Close();
                }

            }
            return bSuccess;
        }


        //启动msdb用户
        private bool StartMSDBUser(string dbName, string MID)
        {
            //创建一个数据库用户
            bool success = false;

            //创建数据库部分。还原用户模块调用。
            //首先检测数据库是否存在。如果不存在重新附加数据库上去。
            if (!MsDbExist(dbName, MID))
            {
                // AddMsDbFile needs the .mdf and .ldf files in the configured folder.
                success = AddMsDbFile(dbName, MID);
                if (!success)
                {
                    return success;
                }
            }

            //首先检测数据库后面的登入用户是否存在。
            success = MsDbUserExist(dbName, MID);
            //如果用户不存在重新附加上去
            if (!success)
            {
                // Adds the database user only when the sysusers check did not find one.
                success = AddMsDbUser(dbName, MID);
            }
            return success;
        }

        //检测msdb用户是否存在
        private bool MsDbUserExist(string name, string MID)
        {
            // Queries sysusers inside the database named name; if that database cannot be opened,
            // the error is logged and the result stays false.
            bool success = false;
            SqlConnectionStringBuilder connstr = new SqlConnectionStringBuilder(string.Format("server=.;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword()));
            connstr.InitialCatalog = name;
            SqlConnection conn = new SqlConnection(connstr.ConnectionString);

            string tempstr = "select   count(*)   from   sysusers   where   name=@name";
            SqlCommand cmd = new SqlCommand(tempstr, conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add(new SqlParameter("@name", (object)name ?? DBNull.Value));
            try
            {
                conn.Open();
                int tempint = (int)cmd.ExecuteScalar();
                if (tempint >= 1)
                    success = true;
                else
                    success = false;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "在检测数据库用户是否存在时发生错误。 错误信息： " + e.Message);
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        //启动mydb用户
        private bool StartMYDBUser(string dbName, string password, string MID)
        {
            // Grants select, insert, update and delete on dbName.* to the account of the same
            // name. With no host part, MySQL's default host '%' applies.
            bool success = false;

            string strserver = "127.0.0.1";

            //创建用户 和建数据库
            string createUser = "grant select,insert,update,delete on " + QuoteMyIdentifier(dbName) + ".* to " + QuoteMyString(dbName) + " Identified by " + QuoteMyString(password) + "; ";
            string flush = "FLUSH PRIVILEGES";
            string strconnection = @"server=" + strserver + ";user id=" + "root" + "; password=" + xmlDoc.GetRootPassword() + "; database=mysql; pooling=false";
            using (MySqlConnection conn = new MySqlConnection(strconnection))
            {
                try
                {


                    MySqlCommand CreateCommand = new MySqlCommand(createUser, conn);
                    MySqlCommand FlushCommand = new MySqlCommand(flush, conn);

                    conn.Open();
                    CreateCommand.ExecuteNonQuery();
                    FlushCommand.ExecuteNonQuery();
                    success = true;
                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLongTimeString(), "创建MYSQL数据库用户失败.  错误信息：" + myExc.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return success;
        }

        //停止msdb用户
        private bool StopMSDBUser(string name, string MID)
        {
            // Removes the same-named user from the database with sp_dropuser, which leaves the
            // database without its user account.
            bool success = false;

            success = MsDbUserExist(name, MID);
            // With no user present, the database already counts as stopped, so the method returns
            // true.
            if (!success)
                return true;

            //处理用用户停止数据库时
            //①首先判定，是否存在该用户
            //如果没有这个用户则返回
            //否则进行数据库操作
            SqlConnectionStringBuilder connstr = new SqlConnectionStringBuilder(string.Format("server=.;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword()));
            connstr.InitialCatalog = name;
            SqlConnection conn = new SqlConnection(connstr.ConnectionString);

            SqlCommand cmd = new SqlCommand("sp_dropuser", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter d1 = new SqlParameter("@name_in_db", name);
            cmd.Parameters.Add(d1);

            try
            {
                conn.Open();
                int re = cmd.ExecuteNonQuery();
                // success is already true from the existence check, so a count of zero or less
                // still returns true; only an exception sets it to false.
                if (re > 0)
                    success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "停止数据库时发生错误。 错误信息： " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        //停止mydb用户
        private bool StopMYDBUser(string name, string MID)
        {
            // Revokes the four rights that StartMYDBUser grants; the account and its USAGE grant
            // remain.
            bool bSuccess = false;

            string strserver = "127.0.0.1";
            //删除权限
            string connstr = @"server=" + strserver + ";user id=" + "root" + "; password=" + xmlDoc.GetRootPassword() + "; database=mysql; pooling=false";
            string revoke = "revoke select,insert,update,delete on " + QuoteMyIdentifier(name) + ".* from " + QuoteMyString(name);
            string flush = "FLUSH PRIVILEGES";
            using (MySqlConnection conn = new MySqlConnection(connstr))
            {
                try
                {
                    MySqlCommand RevokeCommand = new MySqlCommand(revoke, conn);

                    MySqlCommand FlushCommand = new MySqlCommand(flush, conn);

                    conn.Open();
                    RevokeCommand.ExecuteNonQuery();


                    FlushCommand.ExecuteNonQuery();

                    bSuccess = true;
                }
                catch (MySqlException myExc)
                {
                    // An error is logged and false returned; the log text notes that stopping
                    // twice is one cause.
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLongTimeString(), "停止MYSQL数据库用户失败,可能是重复停止数据库.  错误信息：" + myExc.Message);

                }
                finally
                {
                    conn.Close();
                }
            }
            return bSuccess;
        }

        //删除mydb用户
        private bool DeleteMYDBUser(string name, string MID)
        {
            bool bSuccess = false;

            string strserver = "127.0.0.1";
            string connum = @"server=" + strserver + ";user id=" + "root" + "; password=" + xmlDoc.GetRootPassword() + "; database=mysql; pooling=false";
            // With no host part, MySQL drops the name@'%' account, the host that CreateMYDBUser
            // uses.
            string fsqldrop = "drop user " + QuoteMyString(name);

            string fflush = "FLUSH PRIVILEGES";

            using (MySqlConnection conn = new MySqlConnection(connum))
            {
                try
                {
                    MySqlCommand fCommand = new MySqlCommand(fsqldrop, conn);

                    MySqlCommand flushCommand = new MySqlCommand(fflush, conn);

                    conn.Open();
                    fCommand.ExecuteNonQuery();
                    flushCommand.ExecuteNonQuery();
                    bSuccess = true;
                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLongTimeString(), "删除MYSQL数据库用户失败.  错误信息：" + myExc.Message);

                }
                finally
                {
                    conn.Close();
                }

            }
            return bSuccess;
        }

        //修改msdb用户密码
        private bool ChangeMSDBUserPassword(string name, string oldpassword, string newpassword)
        {
            // Calls sp_password in master with the old password, the new password and the login
            // name; both outcomes are logged under user "0".
            bool success = false;

            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", xmlDoc.GetSaPassword());
            SqlConnection conn = new SqlConnection(connstr);
            SqlCommand cmd = new SqlCommand("sp_password", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter d1 = new SqlParameter("@old", oldpassword);
            SqlParameter d2 = new SqlParameter("@new ", newpassword);
            SqlParameter d3 = new SqlParameter("@loginame  ", name);
            cmd.Parameters.Add(d1);
            cmd.Parameters.Add(d2);
            cmd.Parameters.Add(d3);

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
                success = true;
                dbFoc.CreateLog("数据库日志", "0", DateTime.Now.ToLocalTime().ToString(), "密码在服务器中修改成功.");
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", "0", DateTime.Now.ToLocalTime().ToString(), "密码在服务器中修改失败. 错误信息: " + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }

            return success;
        }

        //修改mydb用户密码
        private bool ChangeMYDBUserPassword(string name, string password)
        {
            // Writes the password column of mysql.user directly for every host row of that user.
            bool success = false;

            string strserver = "127.0.0.1";

            string strpwd = xmlDoc.GetRootPassword();
            string connstr = @"server=" + strserver + ";user id=" + "root" + "; password=" + strpwd + "; database=mysql; pooling=false";
            string updatePassword = "UPDATE user SET password=PASSWORD(@password) WHERE user=@user";
            // The direct table update takes effect only after FLUSH PRIVILEGES, which runs next on
            // the same connection.
            string flush = "FLUSH PRIVILEGES";
            using (MySqlConnection conn = new MySqlConnection(connstr))
            {
                try
                {
                    MySqlCommand CreateCommand = new MySqlCommand(updatePassword, conn);
                    CreateCommand.Parameters.AddWithValue("@password", password ?? "");
                    CreateCommand.Parameters.AddWithValue("@user", name ?? "");

                    MySqlCommand FlushCommand = new MySqlCommand(flush, conn);

                    conn.Open();
                    CreateCommand.ExecuteNonQuery();


                    FlushCommand.ExecuteNonQuery();
                    success = true;
                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", "0", DateTime.Now.ToLongTimeString(), "MYSQL数据库用户密码修改失败.  错误信息：" + myExc.Message);

                }
                finally
                {
                    conn.Close();
                }
            }
            return success;
        }

        #endregion

        #region 数据库函数
        [WebMethod(Description = "创建数据库")]
        public bool CreateDateBase(string MID, string name, string password, string type, string size, string createdate, string stopdate, string filepath, string remark, ref string Return_Error_Message)
        {
            // Builds the server-side resources for an MSSQL or MYSQL database in order (folder,
            // ServU account for MSSQL, then the database login), removes earlier pieces when a
            // step fails, and finally writes the local record.
            bool success = false;
            //检测数据库名称是否重复
            if (dbFoc.CheckDBExist(name) || dbFoc.CheckSiteExist(name))
            {
                // The name must be free as both a database and a site, the same pair of checks
                // CreateIISSite makes.
                Return_Error_Message = "该数据库已经存在,或以存在该ServU用户.";
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "ID为" + MID + "用户创建数据库失败.错误信息:" + Return_Error_Message);
                return success;
            }

            //判定备注内容的长度
            if (remark.Length > 250)
            {
                Return_Error_Message = " 填写的备注内容过长.";
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "ID为" + MID + "用户创建数据库失败.错误信息: " + Return_Error_Message);
                return success;
            }

            #region 配置环境部分

            //1.先在服务器中创建文件部分

            //先添加ServU用户

            if (type.ToUpper() == "MSSQL")
            {
                // For MSSQL the caller's filepath is replaced with DBFilePath\name; for MySQL it
                // becomes MYDBFilePath\data\name. Any other type skips every server step and, with
                // success still false, ends in failure without a record.
                filepath = xmlDoc.GetDBFilePath() + @"\" + name;
                success = RemoteService.CreateDir(filepath);
                if (!success)
                {
                    Return_Error_Message = "存在同名文件夹或服务器权限问题";
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "创建msdb的ServU用户失败. 错误信息：" + Return_Error_Message);
                    return success;
                }

                // The account name is "sq_" plus the database name, with the new folder and size;
                // ChangeDBInfo and DeleteDBUSer use the same prefixed name.
                success = RemoteService.CreateServUUser("sq_" + name, password, filepath, size);
                if (!success)
                {
                    // Removes the folder created a step earlier, so a failed account creation
                    // leaves nothing behind.
                    RemoteService.DeleteDir(filepath);
                    Return_Error_Message = "创建ServU用户失败.";
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "创建msdb的ServU用户失败.请错误信息：" + Return_Error_Message);
                    return success;
                }
            }
            else if (type.ToUpper() == "MYSQL")
            {
                string Path = xmlDoc.GetMYDBFilePath();
                Path = Path + @"\data";

                filepath = Path + @"\" + name;
                success = RemoteService.CreateDir(filepath);
                if (!success)
                {
                    Return_Error_Message = "存在同名文件夹或服务器权限问题";
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "创建mydb的ServU用户失败. 错误信息：" + Return_Error_Message);
                    return success;
                }
            }
            #endregion


            //2.在数据库服务器中创建用户部分
            if (type.ToUpper() == "MSSQL")
            {
                success = CreateMSDBUser(name, password, MID);
                if (!success)
                {
                    // A failed login creation undoes both the folder and the sq_ account.
                    RemoteService.DeleteDir(filepath);
                    RemoteService.DeleteServUUser("sq_" + name);
                    Return_Error_Message = "创建MSDB登入用户失败.";
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
            }
            else if (type.ToUpper() == "MYSQL")
            {
                success = CreateMYDBUser(name, password, MID);
                if (!success)
                {
                    // MySQL has no ServU account, so only the folder is removed.
                    RemoteService.DeleteDir(filepath);
                    Return_Error_Message = "创建MYDB登入用户失败.";
                    dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    return success;
                }
            }

            //3.在本地数据库文件中创建记录
            if (success)
                success = dbFoc.CreateDB(MID, name, password, type, size, createdate, stopdate, filepath, remark);

            string meg = "ID为" + MID + " 的用户创建" + name + "成功";
            if (!success)
            {
                // Only the local-insert failure reaches this point, so the caller gets
                // dbFoc.Error_CreateDB.
                Return_Error_Message = dbFoc.Error_CreateDB;
                meg = "ID为" + MID + " 的用户创建" + name + "失败.  错误信息: " + dbFoc.Error_CreateDB;
            }
            else
                Return_Error_Message = "";
            dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //启动数据库
        [WebMethod(Description = "启用数据库用户")]
        public bool StartDBUser(string DBID, string dbName, string type, string MID)
        {
            // MSSQL reattaches the files and adds the user if needed. MySQL reads the stored
            // password by DBID and grants rights. Any other type leaves success false.
            bool success = false;
            //判定库中有无该用户
            if (type.ToUpper() == "MSSQL")
            {
                success = StartMSDBUser(dbName, MID);
            }
            else if (type.ToUpper() == "MYSQL")
            {
                DataRow mydbrow = dbFoc.GetSingleDB(DBID);
                success = StartMYDBUser(dbName, mydbrow["DBPassword"].ToString(), MID);
            }
            string meg = "数据库" + dbName + "启动成功";
            if (success)
            {
                // The stored state is set to "1" by database name, and only after the server step
                // succeeded.
                success = dbFoc.ChangeDBState(dbName, "1");
                if (!success)
                {
                    meg = "数据库" + dbName + "启动失败. 错误信息: " + dbFoc.Error_ChangeDBState;
                }
            }
            else
            {
                meg = "数据库" + dbName + "启动失败  未能在数据库服务器里做出修改";
            }
            dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //启用mysql的方法，客户端用
        [WebMethod(Description = "启动mysql")]
        public bool StartMyDBByName(string dbName, string MID)
        {
            // Looks the record up by name instead of by DBID; a missing record leaves success
            // false, and the generic failure message is logged.
            bool success = false;
            string errorMessage = "";
            DataRow mydbrow = dbFoc.GetSingleDBByName(dbName);

            if (mydbrow != null)
            {

                success = StartMYDBUser(dbName, mydbrow["DBPassword"].ToString(), MID);
            }
            else
            {
                errorMessage = dbFoc.Error_GetDB;
            }

            string meg = "数据库" + dbName + "启动成功";
            if (success)
            {
                success = dbFoc.ChangeDBState(dbName, "1");
                if (!success)
                {
                    errorMessage = dbFoc.Error_ChangeDBState;
                    meg = "数据库" + dbName + "启动失败. 错误信息: " + errorMessage;
                }
            }
            else
            {
                meg = "数据库" + dbName + "启动失败  未能在数据库服务器里做出修改";
            }
            dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //获取数据库列表
        [WebMethod(Description = "获取数据库列表")]
        public DataSet GetDataBase()
        {
            // A null dataset is logged under user "0" and still returned as null.
            DataSet ds = null;
            ds = dbFoc.GetDB();
            if (ds == null)
            {
                string meg = "获取数据库信息失败.  错误信息: " + dbFoc.Error_GetDB;
                dbFoc.CreateLog("数据库日志", "0", DateTime.Now.ToLocalTime().ToString(), meg);
            }
            return ds;
        }

        //修改数据库用户信息
        [WebMethod(Description = "修改数据库信息")]
        public bool ChangeDBInfo(string DBID, string name, string password, string stopdate, string size, string filepath, string remark, string state, string uid, ref string Return_Error_Message)
        {
            // Compares the request with the stored row and applies only the parts that changed, in
            // order: size, state, password. Each failed step puts the stored value back into the
            // local variable, so the final ChangeDB write matches the server.
            bool success = false;
            // Called with only a DBID, so the stored row decides the database type used below.
            DataRow drow = dbFoc.GetSingleDB(DBID); //旧的用户数据资料

            //******根据原来的数据库用户资料对比给出操作******
            //1.大小是否修改
            if (drow["DBSize"].ToString() != size && drow["DBType"].ToString().ToUpper() == "MSSQL")
            {
                // Size applies only to MSSQL databases, through their sq_ account quota.
                success = RemoteService.ChangeServUUserSize("sq_" + name, size);
                //如果修改失败，返回错误
                if (!success)
                {
                    size = drow["DBSize"].ToString();
                    Return_Error_Message = "ms server数据库" + name + "的ServU文件夹大小修改失败.";
                    dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                }
            }

            //2.状态是否修改
            if (drow["DBState"].ToString() != state)
            {
                if (state == "1")
                {
                    // StartDBUser does its own logging and state update; on failure the state
                    // written below reverts to "0".
                    success = StartDBUser(DBID, name, drow["DBType"].ToString(), uid);
                    if (!success)
                    {
                        state = "0";
                        Return_Error_Message = "数据库" + name + "启动失败.请检查数据库文件是否以附加上去。数据库文件名是否填写正确";
                        dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    }
                }
                else
                {
                    // StopDBUSer is called with the name from the request, not the DBID.
                    success = StopDBUSer(name, drow["DBType"].ToString(), uid);
                    if (!success)
                    {
                        state = "1";
                        Return_Error_Message = "数据库" + name + "停止失败.";
                        dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    }
                }
            }

            //3.密码是否修改
            if (drow["DBPassword"].ToString() != password)
            {
                if (drow["DBType"].ToString().ToUpper() == "MSSQL")
                {
                    success = RemoteService.ChangeServUUserPassword("sq_" + name, password);
                    success = this.ChangeMSDBUserPassword(name, drow["DBPassword"].ToString(), password);
                    if (!success)
                    {
                        password = drow["DBPassword"].ToString();
                        Return_Error_Message = "ms server数据库" + name + "密码修改失败.";
                        dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    }
                }
                else
                {
                    success = this.ChangeMYDBUserPassword(name, password);
                    if (!success)
                    {
                        password = drow["DBPassword"].ToString();
                        Return_Error_Message = "my sql数据库" + name + "密码修改失败.";
                        dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), Return_Error_Message);
                    }
                }
                //修改失败时，ServU服务器中的密码改回原密码
                if (!success)
                {
                    success = RemoteService.ChangeServUUserPassword("sq_" + name, drow["DBPassword"].ToString());
                }
            }

            //数据库中的信息从完成修改
            success = dbFoc.ChangeDB(DBID, name, password, stopdate, size, filepath, remark, state);
            // Return_Error_Message keeps an earlier step's error only if the final write fails; a
            // successful write clears it.
            string meg = "ID为" + DBID + "的用户修改" + name + "信息成功";
            if (!success)
            {
                meg = "ID为" + DBID + "的用户修改" + name + "信息失败.  错误信息:  " + dbFoc.Error_CreateDB;
            }
            else
                Return_Error_Message = "";
            dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //停止数据库
        [WebMethod(Description = "停止当前数据库用户")]
        public bool StopDBUSer(string dbName, string type, string MID)
        {
            // Any type other than MSSQL is handled as MySQL.
            bool success = false;
            if (type.ToUpper() == "MSSQL")
                success = this.StopMSDBUser(dbName, MID);
            else
                success = this.StopMYDBUser(dbName, MID);
            string meg = "数据库" + dbName + "停止成功";
            if (success)
            {
                // The stored state becomes "0" by name, and only after the server step succeeded.
                success = dbFoc.ChangeDBState(dbName, "0");
                if (!success)
                {
                    meg = "数据库" + dbName + "停止失败. 错误信息: " + dbFoc.Error_ChangeDBState;
                }
            }
            else
            {
                meg = "数据库" + dbName + "停止失败  未能在数据库服务器里做出修改";
            }
            dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //删除数据库用户
        [WebMethod(Description = "删除数据库用户")]
        public bool DeleteDBUSer(string DBID, string name, string type, string MID)
        {
            //先停止数据库 
            bool success = false;
            // The row is read first because its DBFilePath is needed after the server-side
            // removal.
            DataRow row = dbFoc.GetSingleDB(DBID);

            // The results of the server steps are ignored. MSSQL drops the sq_ account, the
            // database user, then the login, sessions and attachment; MySQL drops the user, then
            // the database.
            if (type.ToUpper() == "MSSQL")
            {
                RemoteService.DeleteServUUser("sq_" + name);
                this.StopMSDBUser(name, MID);
                this.DeleteMSDBUser(name, MID);
            }
            else
            {
                DeleteMYDBUser(name, MID);
                DeleteMYDB(name, MID);
            }

            RemoteService.DeleteDir(row["DBFilePath"].ToString());
            // Only the local delete decides the return value and which log message is written.
            success = dbFoc.DeleteDBUser(DBID);
            if (!success)
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "删除数据库时发生错误。 错误信息： " + dbFoc.Error_DeleteDBUser);
            }
            else
            {
                dbFoc.CreateLog("数据库日志", MID, DateTime.Now.ToLocalTime().ToString(), "成功删除" + name + "数据库");
            }
            return success;
        }

        //还原数据库专用删除数据库用户
        [WebMethod(Description = "删除数据库--还原数据库时专用")]
        public bool RDeleteDB(string DBID, string name, string type, string MID)
        {
            // Performs the same server steps as DeleteDBUSer but keeps the folder and writes no
            // log; the result is the local delete only.
            bool success = false;
            if (type.ToUpper() == "MSSQL")
            {
                RemoteService.DeleteServUUser("sq_" + name);
                this.StopMSDBUser(name, MID);
                this.DeleteMSDBUser(name, MID);
            }
            else
            {
                this.DeleteMYDBUser(name, MID);
                this.DeleteMYDB(name, MID);
            }
            success = dbFoc.DeleteDBUser(DBID);
            return success;
        }

        #endregion

        #region 备份

        //创建备份
        [WebMethod(Description = "备份")]
        public bool BackUp(string name, string IsFromIISBackup, string uid)
        {
            bool success = false;
            DataSet sites = dbFoc.GetIISSite();
            bool isfromIISBackup = false;
            // The flag is compared to "TRUE" case-insensitively; any other text, including "yes",
            // means false.
            if (IsFromIISBackup.ToUpper() == "TRUE")
            {
                isfromIISBackup = true;
            }
            // The full site list from the local database goes to the remote backup.
            success = RemoteService.BackUp(name, sites, isfromIISBackup);
            string meg = "备份成功";
            if (!success)
            {
                meg = "备份失败";
            }
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLocalTime().ToString(), meg);
            return success;
        }

        //获取备份列表
        [WebMethod(Description = "获取备份文件信息")]
        public DataSet GetBackUpData()
        {
            return dbFoc.GetBackup();
        }

        //删除一个备份
        [WebMethod(Description = "删除备份文件")]
        public bool DeleteBackupFile(string BID, string bName, string uid)
        {
            bool success = false;

            // The remote result is overwritten, so the return value reflects only the local record
            // deletion.
            success = RemoteService.DeleteBackup(bName);
            success = dbFoc.DeleteBackUpFile(BID);

            string meg = "用户成功删除备份文件";
            if (!success)
            {
                meg = "用户删除备份文件失败.  错误信息: " + dbFoc.Error_DeleteBackUpFile;
            }
            // The time column gets only the long date, with no time of day.
            dbFoc.CreateLog("系统日志", uid, DateTime.Now.ToLongDateString(), meg);
            return success;
        }
        #endregion


        #region 应用池
        //删除全部应用池
        [WebMethod(Description = "删除所有应用池")]
        public bool DeleteAllAppPool(string uid)
        {
            // Logs before deleting, and only the local pool records are removed; no server call is
            // made.
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLongDateString(), "删除所有应用程序池");
            return dbFoc.DeleteAllAppPool();
        }

        //获取所有应用程序池
        [WebMethod(Description = "获取所有应用程序池")]
        public DataSet GetAllAppPool()
        {
            return dbFoc.GetAllAppPool();
        }

        //删除单个应用程序池
        [WebMethod(Description = "删除单个应用程序池")]
        public bool DeleteAppPool(string AppPoolID, string AppPoolName, string uid)
        {
            bool bSuccess = false;
            // The local row is deleted only if the server pool was removed; the log entry is
            // written either way.
            bSuccess = RemoteService.DeleteAppPool(AppPoolName);
            if (bSuccess)
                bSuccess = dbFoc.DeleteAppPool(AppPoolID);
            dbFoc.CreateLog("站点日志", uid, DateTime.Now.ToLongDateString(), "删除应用程序池" + AppPoolName);
            return bSuccess;
        }
        #endregion


        #region 数据库备份
        //数据库备份
        [WebMethod(Description = "数据库备份")]
        public bool DBBackup(string filename, string uid)
        {
            bool bSuccess = false;
            DataSet ds = dbFoc.GetDB();
            // A null database list returns false without a log entry.
            if (ds != null)
            {
                //通过远程服务器执行备份
                bSuccess = RemoteService.DBBackup(filename, ds);

                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLongDateString(), "备份数据库");
            }
            return bSuccess;
        }


        #endregion

        #region 系统属性

        //获取IP
        [WebMethod(Description = "获取IP")]
        public string GetIP()
        {
            return xmlDoc.GetIP();
        }
        //修改赋予IP到所有的站点
        [WebMethod(Description = "批量修改IP")]
        public bool SetIP(string IP)
        {
            bool success = false;
            string Return_Error_Message = "";
            // A server failure is only logged; the database and config are updated anyway.
            success = RemoteService.ChangeAllIISSitesIP(IP, ref Return_Error_Message);
            if (!success)
            {
                dbFoc.CreateLog("站点日志", "0", DateTime.Now.ToLongTimeString(), "批量修改IP出错. 错误信息: " + Return_Error_Message);
            }
            success = dbFoc.ChangeAllSitesIP(IP);
            // The return value is the config write alone; the result of the database update is
            // overwritten.
            success = xmlDoc.SetIP(IP);

            return success;
        }

        //获取站点得组名
        [WebMethod(Description = "获取用户组名")]
        public string GetGroupName()
        {
            return xmlDoc.GetGroupName();
        }

        //设置站点组名
        [WebMethod(Description = "设置用户组名")]
        public bool SetGroupName(string groupName)
        {
            bool success = false;
            // The current name from the config is sent with the new one; the config changes only
            // after the server rename succeeds.
            success = RemoteService.ChangeGroupName(xmlDoc.GetGroupName(), groupName);
            if (!success)
            {
                return success;
            }
            success = xmlDoc.SetGroupName(groupName);
            return success;
        }

        //要删除日志得时间段
        [WebMethod(Description = "获取要删除日志得时间段")]
        public string GetLogDeleteDay()
        {
            return xmlDoc.GetLogDeleteDays();
        }


        //设置要删除日志得时间段
        [WebMethod(Description = "设置要删除日志得时间段")]
        public bool SetLogDeleteDay(string day)
        {
            return xmlDoc.SetLogDeleteDays(day);
        }

        //获取Web文件路径
        [WebMethod(Description = "获取Web文件路径")]
        public string GetWebFilePath()
        {
            return xmlDoc.GetWebFilePath();
        }

        //设置Web文件路径
        [WebMethod(Description = "设置Web文件路径")]
        public bool SetWebFilePath(string Path)
        {
            bool success = false;
            success = xmlDoc.SetWebFilePath(Path);
            return success;
        }

        //获取默认文档
        [WebMethod(Description = "获取默认文档")]
        public System.Collections.Generic.List<string> GetIndex()
        {
            return xmlDoc.GetIndex();
        }
        //设置默认文档
        [WebMethod(Description = "设置默认文档")]
        public bool SetIndex(List<string> indexes)
        {
            return xmlDoc.SetIndex(indexes);
        }


        //获取脚本
        [WebMethod(Description = "获取脚本")]
        public System.Collections.Generic.List<string> GetScripts()
        {
            return xmlDoc.GetScripts();
        }
        //设置脚本
        [WebMethod(Description = "设置脚本")]
        public bool SetScripts(List<string> scripts)
        {
            return xmlDoc.SetScripts(scripts);
        }

        //获取默认脚本
        [WebMethod(Description = "获取默认脚本")]
        public System.Collections.Generic.List<string> GetDefaultScripts()
        {
            return xmlDoc.GetDefaultScripts();
        }


        //获取应用池
        [WebMethod(Description = "获取应用池")]
        public System.Collections.Generic.List<string> GetAppPool()
        {
            return xmlDoc.GetPool();
        }
        //设置应用池
        [WebMethod(Description = "设置应用池")]
        public bool SetAppPool(List<string> pools)
        {
            //先获取已经存在的应用池
            List<string> folds = xmlDoc.GetPool();
            // Compares the requested list with the config: names only in pools are created, names
            // only in the config are deleted, then the config stores pools.
            StringBuilder build = new StringBuilder();
            foreach (string p in pools)
            {
                if (!folds.Contains(p))
                {
                    // Each name gets a trailing '$', so "a","b" builds "a$b$", and the Split below
                    // gives "a","b" and a final empty string, all of which are passed on.
                    build.Append(p + "$");
                }
            }
            // A length above 1 means at least one real name was added, since the shortest entry
            // "x$" is 2 characters; a lone "$" from an empty name is skipped.
            if (build.Length > 1)
            {
                string[] createpool = build.ToString().Split('$');
                RemoteService.CreateAppPool(createpool);
            }
            // Clears the buffer so it can collect the names to delete.
            build.Remove(0, build.Length);
            foreach (string p in folds)
            {
                if (!pools.Contains(p))
                {
                    build.Append(p + "$");
                }
            }
            if (build.Length > 1)
            {
                string[] deletepool = build.ToString().Split('$');
                RemoteService.DeleteAppPool(deletepool);
            }
            // The config is written whatever the server calls did.
            return xmlDoc.SetPool(pools);
        }


        //获取IIS状态
        [WebMethod(Description = "获取IIS状态")]
        public string GetIISState()
        {
            return xmlDoc.GetIISState();
        }
        //设置IIS状态
        [WebMethod(Description = "设置IIS状态")]
        public bool SetIISState(string state)
        {
            bool success = false;
            // Only the exact text "Run" starts IIS; any other value stops it. The config is
            // written only when the server call succeeds.
            if (state == "Run")
            {
                success = RemoteService.StartIIS();
            }
            else
            {
                success = RemoteService.StopIIS();
            }
            if (!success)
            {
                return success;
            }
            return xmlDoc.SetIISState(state);
        }


        //获取FTP得状态
        [WebMethod(Description = "获取FTP状态")]
        public string GetFTPState()
        {
            return xmlDoc.GetFtpState();
        }
        //设置FTP的状态
        [WebMethod(Description = "设置FTP状态")]
        public bool SetFTPState(string state)
        {
            bool success = false;
            // Here only "Stop" stops the service and any other value starts it, the opposite
            // default from SetIISState.
            if (state == "Stop")
            {
                success = RemoteService.StopServU();
            }
            else
            {
                success = RemoteService.StartServU();
            }
            if (success)
                success = xmlDoc.SetFtpState(state);
            return success;
        }


        //获取FTP文件存放路径
        [WebMethod(Description = "获取FTP文件路径")]
        public string GetFtpFilePath()
        {
            return xmlDoc.GetFtpFilePath();
        }
        //设置FTP文件存放路径
        [WebMethod(Description = "设置FTP文件路径")]
        public bool setFtpFilePath(string path)
        {
            return xmlDoc.SetFtpFilePath(path);
        }

        //获取数据库文件存放路径
        [WebMethod(Description = "获取数据库文件路径")]
        public string GetDBFilePath()
        {
            return xmlDoc.GetDBFilePath();
        }
        //设置数据库文件存放路径
        [WebMethod(Description = "设置数据库文件路径")]
        public bool SetDBFilePath(string path)
        {
            return xmlDoc.SetDBFilePath(path);
        }


        //获取系统属性
        [WebMethod(Description = "获取Sa用户密码")]
        public string GetSaPassword()
        {
            // Callers only learn whether a password is set: none stays as it is, a set one is masked.
            string password = xmlDoc.GetSaPassword();
            return string.IsNullOrEmpty(password) ? password : "******";
        }
        //设置系统属性
        [WebMethod(Description = "设置Sa用户密码")]
        public bool SetSaPassword(string password, string uid)
        {
            // Tests the candidate Sa password, (re)creates p_killspid with it, and stores it in
            // the config only if that succeeds.
            bool bSuccess = false;

            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", password);
            SqlConnection conn = new SqlConnection();

            #region 测试密码
            try
            {
                conn.ConnectionString = connstr;
                try
                {
                    conn.Open();
                    // The result of this test connection is overwritten by KillDBProcess below, so
                    // a failed test does not stop the method by itself.
                    bSuccess = true;
                }
                catch
                {
                }
            }
            catch (MySqlException myExc)
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MS SQL数据库密码测试连接失败. 错误信息: " + myExc.Message);

            }
            finally
            {
                if (conn != null) conn.Close();
            }
            #endregion

            // KillDBProcess connects as Sa with the candidate password, so a wrong password fails
            // there and returns before the config is written; it also installs the p_killspid
            // procedure that DeleteMSDBUser relies on.
            bSuccess = KillDBProcess(password, uid);
            if (!bSuccess)
                return false;

            bSuccess = xmlDoc.SetSaPassword(password);
            if (bSuccess)
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MS SQL数据库密码设置成功");

            }
            else
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MS SQL数据库密码设置 在写入SystemConfig.xml 配置文件时失败");

            }
            return bSuccess;
        }
        private bool KillDBProcess(string password, string uid)
        {
            // Recreates p_killspid in master. For the named database, the procedure walks
            // master..sysprocesses for sessions with a matching dbid and runs KILL on each spid.
            bool success = false;
            string connstr = string.Format("server=.;database=master;" + "uid=Sa;pwd={0};", password);
            SqlConnection conn = new SqlConnection(connstr);


            StringBuilder procedureSql = new StringBuilder();
            StringBuilder deleteProcedureSql = new StringBuilder();
            // The drop-if-exists batch removes any existing procedure so the create batch below
            // can run again without failing.
            deleteProcedureSql.Append(@"if   exists   (select   *   from   dbo.sysobjects   where   id   =   object_id(N'[dbo].[p_killspid]')   and   OBJECTPROPERTY(id,   N'IsProcedure')   =   1)
drop   procedure   [dbo].[p_killspid]
");
            procedureSql.Append(@" create   proc   p_killspid
 @dbname   varchar(200)");
            procedureSql.Append(@" as 
 declare   @sql     nvarchar(500)
 declare   @spid   nvarchar(20)
 declare   #tb   cursor   for
 select   spid=cast(spid   as   varchar(20))   from   master..sysprocesses   where   dbid=db_id(@dbname)
 open   #tb 
 fetch   next   from   #tb   into   @spid
 while   @@fetch_status=0
 begin
 exec('kill   '+@spid)
 fetch   next   from   #tb   into   @spid
 end
 close   #tb 
 deallocate   #tb 
");
            // CREATE PROC has to be the first statement in its batch, so it is sent as a separate
            // command.
            SqlCommand cmd = new SqlCommand(procedureSql.ToString(), conn);
            cmd.CommandType = CommandType.Text;

            SqlCommand cmdp = new SqlCommand(deleteProcedureSql.ToString(), conn);
            cmdp.CommandType = CommandType.Text;
            try
            {
                conn.Open();
                // The drop runs before the create on the same open connection; reversing the order
                // would fail whenever the procedure already exists.
                cmdp.ExecuteNonQuery();
                cmd.ExecuteNonQuery();
                success = true;
            }
            catch (Exception e)
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MS SQL数据库修改密码时重新创建杀死进程存储过程失败.错误信息："
        + e.Message);
                success = false;
            }
            finally
            {
                conn.Close();
            }

            if (!success)
                return success;

            return success;

        }
        [WebMethod(Description = "获取Root用户密码")]
        public string GetRootPassword()
        {
            // Callers only learn whether a password is set: none stays as it is, a set one is masked.
            string password = xmlDoc.GetRootPassword();
            return string.IsNullOrEmpty(password) ? password : "******";
        }
        [WebMethod(Description = "设置Root用户密码")]
        public bool SetRootPasword(string password, string uid)
        {
            // Unlike SetSaPassword, a failed test connection stops here, before anything is
            // stored.
            bool success = false;

            string strserver = "127.0.0.1";
            string connstr = @"server=" + strserver + ";user id=" + "root" + "; password=" + password + "; database=mysql; pooling=false";

            #region 测试密码
            using (MySqlConnection conn = new MySqlConnection(connstr))
            {
                try
                {
                    conn.Open();
                    success = true;
                }
                catch (MySqlException myExc)
                {
                    dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MY SQL数据库密码测试连接失败. 错误信息: " + myExc.Message);

                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
            #endregion
            if (!success)
                return false;

            // The result of this config write alone decides the return value and the log text.
            success = xmlDoc.SetRootPassword(password);
            // The MySQL base folder is taken from the running mysqld executable path, cut just
            // before "\bin": C:\mysql\bin\mysqld.exe becomes C:\mysql, and CreateDateBase then
            // adds \data to it.
            string mydbPath = GetProcessFile("mysqld");
            // If no mysqld process is found, the path is "" and IndexOf returns -1, so Substring
            // throws ArgumentOutOfRangeException.
            mydbPath = mydbPath.Substring(0, mydbPath.IndexOf(@"\bin"));
            xmlDoc.SetMYDBFilePath(mydbPath);
            if (success)
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MY SQL数据库密码设置成功");

            }
            else
            {
                dbFoc.CreateLog("数据库日志", uid, DateTime.Now.ToLocalTime().ToLongTimeString(), "MY SQL数据库密码设置 在写入SystemConfig.xml 配置文件时失败");

            }
            return success;

        }

        //测试进程的地址
        private string GetProcessFile(string pro)
        {
            // Returns the main module path of the first process whose name contains the given
            // text, as a substring match; it returns "" when none matches.
            foreach (var process in Process.GetProcesses())
            {
                if (process.ProcessName.Contains(pro))
                {
                    return process.MainModule.FileName;
                }
            }
            return "";
        }

        //测试是否存在ms sql数据库
        [WebMethod(Description = "检测MSSQL是否安装", CacheDuration = 10)]
        public bool TestMsSQL()
        {
            // Checks for a running sqlservr process rather than an installation; the attribute
            // caches the answer for 10 seconds.
            if (GetProcessFile("sqlservr") != "")
                return true;
            return false;
        }
        //测试是否存在my sql数据库
        [WebMethod(Description = "检测MYSQL是否安装", CacheDuration = 10)]
        public bool TestMySQL()
        {
            // Checks for a running mysqld process, with the same 10-second cache.
            if (GetProcessFile("mysqld") != "")
                return true;
            return false;
        }

        //计划任务的时间
        [WebMethod(Description = "获取计划任务的时间")]
        public string GetPlanTime()
        {
            return xmlDoc.GetPlanTime();
        }

        //设置计划任务的时间
        [WebMethod(Description = "设置计划任务的时间")]
        public bool SetPlanTime(string time)
        {
            return xmlDoc.SetPlanTime(time);
        }

        //计划任务的状态
        [WebMethod(Description = "获取计划任务状态")]
        public string GetPlanTimeState()
        {
            return xmlDoc.GetPlanTimeState();
        }

        //设置计划任务的状态
        [WebMethod(Description = "设置计划任务状态")]
        public bool SetPlanTimeState(string state)
        {
            return xmlDoc.SetPlanTimeState(state);
        }


        //删除日志
        [WebMethod(Description = "删除日志")]
        public bool DeleteLog()
        {
            bool b = false;

            DateTime time = DateTime.Now;

            // The day count from the config must parse as an integer, or int.Parse throws; with
            // "30", the cutoff is 30 days before now.
            int days = int.Parse(xmlDoc.GetLogDeleteDays());
            // The cutoff goes to dbFoc.DeleteLog as a long date string, without a time of day.
            string sTime = time.AddDays(-days).ToLongDateString();

            b = dbFoc.DeleteLog(sTime);

            return b;
        }

        #endregion


        #region 客户端请求数据

        //站点用户登入
        [WebMethod(Description = "站点用户登入")]
        public DataSet ClientSiteLogin(string name, string password)
        {
            // A null dataset means the login failed; both outcomes are logged under user "0", with
            // the time from DateTime.Now.ToString().
            DataSet ds = dbFoc.ClientSiteLogin(name, password);
            if (ds == null)
            {
                dbFoc.CreateLog("系统日志", "0", DateTime.Now.ToString(), "站点用户" + name + "登入失败.错误信息：用户名或密码不正确");
            }
            else
            {
                dbFoc.CreateLog("系统日志", "0", DateTime.Now.ToString(), "站点用户" + name + "登入成功");
            }
            return ds;
        }

        //数据库用户登入
        [WebMethod(Description = "数据库用户登入")]
        public DataSet ClientDBLogin(string name, string password)
        {
            // Same pattern as ClientSiteLogin, applied to database accounts.
            DataSet ds = dbFoc.ClientDBLogin(name, password);
            if (ds == null)
            {
                dbFoc.CreateLog("系统日志", "0", DateTime.Now.ToString(), "数据库用户" + name + "登入失败.错误信息：用户名或密码不正确");
            }
            else
            {
                dbFoc.CreateLog("系统日志", "0", DateTime.Now.ToString(), "数据库用户" + name + "登入成功");
            }
            return ds;
        }

        //获取站点信息
        [WebMethod(Description = "获取单个站点数据")]
        public DataSet GetClientSite(string SID)
        {
            // This two-argument overload returns a DataSet, while the one-argument form used
            // elsewhere returns a single DataRow.
            return dbFoc.GetIISSingleSite(SID, "");
        }

        //获取数据库得信息
        [WebMethod(Description = "获取单个数据库得数据")]
        public DataSet GetClientDB(string DBID)
        {
            // Like GetClientSite, this uses the two-argument overload, which returns a DataSet
            // instead of a DataRow.
            return dbFoc.GetSingleDB(DBID, "");
        }
        #endregion



        //服务器验证
        [WebMethod(Description = "服务器验证")]
        public bool Authentication()
        {
            // Returns the RemoteService result unchanged and writes no log entry.
            return RemoteService.Authentication();
        }
    }
}
