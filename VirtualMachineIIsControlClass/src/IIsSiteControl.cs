/*
 * Wraps the static IISManager calls that create, start, stop, delete, look up and change IIS web
 * sites, and turns each into a bool or string result. Most operations first clear their own
 * error-message field, reject an empty site name and check IISManager.IsExists. When a check
 * fails, the operation stores a message in that field and returns false, or "0" for GetSiteID.
 * Each operation has a separate message field, so read the matching Error_ property right after
 * the call, before the next call of that operation clears it. CreateSite, ChangeSite,
 * ResumptionDirAccess and ChangeAllSitesIP skip some or all of these checks.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
namespace VirtualMachine.IIsControlClass
{
    public class IISSiteControl
    {
        /// <summary>
        /// 定义默认构造函数
        /// </summary>
        public IISSiteControl() { }
        // 定义属性
        #region - 状态属性
        private string _error_CreateStateMessage = "";
        /// <summary>
        /// Each field is reset at the start of its own operation and written only on a failed
        /// check, or on a caught exception for the IP change. An empty value after a call therefore
        /// means no check failed, not that IIS confirmed the action.
        /// </summary>
        private string _error_DeleteStateMessage = "";
        private string _error_StartStateMessage = "";
        private string _error_StopStateMessage = "";
        private string _error_GetSiteIDMessage = "";
        private string _error_ChangeSiteMessage = "";
        private string _error_ChangeAllIP = "";
        #endregion

        #region - 外部可读属性
        public string Error_ChangeSiteMessage
        {
            get { return this._error_ChangeSiteMessage; }
        }
        public string Error_GetSiteIDMessage
        {
            get { return this._error_GetSiteIDMessage; }
        }
        public string Error_CreateStateMessage
        {
            get { return this._error_CreateStateMessage; }
        }
        public string Error_DeleteStateMessage
        {
            get { return this._error_DeleteStateMessage; }
        }
        public string Error_StartStateMessage
        {
            get { return this._error_StartStateMessage; }
        }
        public string Error_StopStateMessage
        {
            get { return this._error_StopStateMessage; }
        }
        public string Error_ChangeAllIP
        {
            get { return this._error_ChangeAllIP; }
        }

        #endregion
        #region - 创建站点
        /// <summary>
        /// 创建站点（包含账号与密码）
        /// </summary>
        public bool CreateState(string name, string password, int port, int connections, List<string> IPs, List<string> domains, string filePath, string defdoc, string appPoolName, StringBuilder storeScript)
        {
            // bRlt stays false on every early return and is set true only after CreateWebSite
            // returns without throwing.
            bool bRlt = false;
            _error_CreateStateMessage = "";
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_CreateStateMessage = "用户名为空";
                return bRlt;
            }
            if (null == password || password == "")
            {
                _error_CreateStateMessage = "密码为空";
                return bRlt;
            }
            // Only the domain list is checked for emptiness; a null or empty IPs list passes
            // straight into web.IP. A null storeScript throws at the ToString call below, after
            // the existence check has already run.
            if (null == domains || domains.Count == 0)
            {
                _error_CreateStateMessage = "绑定域名为空";
                return bRlt;
            }
            //判断站点是否已经存在

            if (IISManager.IsExists(name))
            {
                _error_CreateStateMessage = "该站点已经存在";
                return bRlt;
            }
            //创建WebSite对象
            IISManager.WebSite web = new IISManager.WebSite();
            web.ServerComment = name;
            web.Port = port;
            // The int-to-uint cast is unchecked by default, so a negative count wraps; for
            // example, -1 becomes 4294967295.
            web.MaxConnections = (uint)connections;
            web.IP = IPs;
            web.Domains = domains;
            web.DefaultDoc = defdoc;
            // The site name doubles as the anonymous account name, which is why an empty name is
            // reported with the user-name message.
            web.AnonymousUserName = name;
            web.AnonymousUserPass = password;
            web.PhysicalPath = filePath;
            web.AppPoolId = appPoolName;
            web.Scripts = storeScript.ToString();
            //创建网站
            IISManager.CreateWebSite(web);
            bRlt = true;
            return bRlt;
        }
        #endregion
        #region - 创建站点简化版
        /// <summary>
        /// Builds the same WebSite object as CreateState but performs no validation or existence
        /// check and sets no error message. siteID is filled by the ref overload of CreateWebSite,
        /// and true is returned whenever that call does not throw.
        /// </summary>
        public bool CreateSite(string name, string password, int port, int connections, List<string> IPs, List<string> domains, string filePath, string defdoc, string appPoolName, StringBuilder storeScript, ref string siteID)
        {
            //创建WebSite对象
            IISManager.WebSite web = new IISManager.WebSite();
            web.ServerComment = name;
            web.Port = port;
            web.MaxConnections = (uint)connections;
            web.IP = IPs;
            web.Domains = domains;
            web.DefaultDoc = defdoc;
            web.AnonymousUserName = name;
            web.AnonymousUserPass = password;
            web.PhysicalPath = filePath;
            web.AppPoolId = appPoolName;
            web.Scripts = storeScript.ToString();
            //创建网站
            IISManager.CreateWebSite(web, ref siteID);
            return true;
        }
        #endregion
        #region - 开始站点
        /// <summary>
        /// 开始站点
        /// </summary>
        public bool StartSite(string name)
        {

            _error_StartStateMessage = "";
            bool bRlt = false;
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_StartStateMessage = "用户名为空";
                return bRlt;
            }
            //判断站点是否已经存在
            if (!IISManager.IsExists(name))
            {
                _error_StartStateMessage = "站点不存在";
                return bRlt;
            }
            // StartWebSite runs only after both checks pass; an exception from it is not caught
            // here.
            IISManager.StartWebSite(name);
            bRlt = true;
            return bRlt;
        }
        #endregion
        #region - 停止站点
        public bool StopSite(string name)
        {
            _error_StopStateMessage = "";
            bool bRlt = false;
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_StopStateMessage = "用户名为空";
                return bRlt;

            }

            //判断站点是否已经存在
            if (!IISManager.IsExists(name))
            {
                _error_StopStateMessage = "站点不存在";
                return bRlt;

            }
            // Follows the same pattern as StartSite: clear the message, check the name and
            // existence, then call IIS without catching exceptions.
            IISManager.StopWebSite(name);
            bRlt = true;
            return bRlt;
        }
        #endregion
        #region - 删除站点
        /// <summary>
        /// 删除站点
        /// </summary>
        public bool DeleteSite(string name)
        {
            _error_DeleteStateMessage = "";
            bool bRlt = false;
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_DeleteStateMessage = "用户名为空";
                return bRlt;

            }

            //判断站点是否已经存在
            if (!IISManager.IsExists(name))
            {
                _error_DeleteStateMessage = "站点不存在";
                return bRlt;

            }
            // Deletion is attempted only for a site that IsExists reports, so a missing site gives
            // false with a message instead of an IIS error.
            IISManager.DeleteWebSite(name);
            bRlt = true;
            return bRlt;
        }
        #endregion
        #region - 判断站点是否存在
        /// <summary>
        /// 判断站点是否存在
        /// </summary>
        public bool IsExistsSite(string name)
        {
            // Forwards the lookup with no empty-name check and does not touch any error field.
            return IISManager.IsExists(name);
        }
        #endregion

        public bool IsDomainExist(string domain)
        {
            return IISManager.IsDomainExist(domain);
        }
        #region - 根据站点名称获取对应的站点ID
        /// <summary>
        /// 根据站点名称获取对应的站点ID
        /// </summary>
        public string GetSiteID(string name)
        {
            _error_GetSiteIDMessage = "";
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_GetSiteIDMessage = "用户名为空";
                // "0" is the failure sentinel; the caller can tell the two failure causes apart
                // only through Error_GetSiteIDMessage.
                return "0";

            }

            //判断站点是否已经存在
            if (!IISManager.IsExists(name))
            {
                _error_GetSiteIDMessage = "站点不存在";
                return "0";

            }


            // The ID string comes from GetWebSiteNum unchanged, so a real site's ID is whatever
            // IIS reports for that name.
            return IISManager.GetWebSiteNum(name);




        }
        #endregion
        #region - 修改站点信息
        /// <summary>
        /// Only the name is checked here: there is no existence check, and a null storeScript throws
        /// before ChangeWebSite runs. Port, path and app pool are not set, so they keep whatever
        /// defaults the new WebSite object has.
        /// </summary>
        public bool ChangeSite(string name, string password, string connects, List<string> ips, List<string> domains, string Sindex, StringBuilder storeScript)
        {
            _error_ChangeSiteMessage = "";
            bool bRlt = false;
            //判断参数是否合法
            if (null == name || name == "")
            {
                _error_ChangeSiteMessage = "站点名为空";
                return bRlt;
            }
            IISManager.WebSite web = new IISManager.WebSite();
            web.ServerComment = name;
            // int.Parse throws on null or non-numeric text such as "abc", and a negative value
            // wraps through the uint cast as in CreateState.
            web.MaxConnections = (uint)int.Parse(connects);
            web.AnonymousUserName = name;
            web.AnonymousUserPass = password;
            web.IP = ips;
            web.Domains = domains;
            web.DefaultDoc = Sindex;
            web.Scripts = storeScript.ToString();
            IISManager.ChangeWebSite(web);
            return true;
        }
        #endregion
        #region - 修改IIS目录安全参数

        public bool ResumptionDirAccess(string[] siteNames)
        {
            bool bRlt = false;
            // A null array returns false; an empty array returns true without making any IIS call.
            if (null != siteNames)
            {
                try
                {
                    // If one site throws, the remaining sites are skipped, changes already applied
                    // to earlier sites stay, and the method returns false with no message
                    // recorded.
                    foreach (string siteName in siteNames)
                    {
                        IISManager.ChangeWebSiteAccess(siteName);
                    }
                    bRlt = true;
                }
                catch
                {
                    bRlt = false;
                }
            }
            return bRlt;
        }
        /// <summary>
        /// The IP string is passed through without checking; any exception text is kept in
        /// Error_ChangeAllIP, and false is returned.
        /// </summary>
        public bool ChangeAllSitesIP(string IP)
        {
            _error_ChangeAllIP = "";
            try
            {
                IISManager.ChangeAllSiteIP(IP);
                return true;
            }
            catch (Exception ex)
            {
                _error_ChangeAllIP = ex.Message;
                return false;
            }
        }

        #endregion
    }


}
