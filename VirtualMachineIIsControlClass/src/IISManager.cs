using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;

namespace VirtualMachine.IIsControlClass
{
    /// <summary>
    /// Every member is static and the nested types are public, so callers use the class without an
    /// instance; no state is kept between calls apart from IIS configuration itself.
    /// </summary>
    public sealed class IISManager
    {

        /// <summary>
        /// Each CRLF-separated entry reads extension, handler DLL, flags, and allowed verbs.
        /// CreateWebSite and ChangeWebSite split it on CRLF only.
        /// </summary>
        public const string SCRIPT_MAPS = ".asp,C:\\WINDOWS\\system32\\inetsrv\\asp.dll,5,GET,HEAD,POST,TRACE\r\n.cer,C:\\WINDOWS\\system32\\inetsrv\\asp.dll,5,GET,HEAD,POST,TRACE\r\n.cdx,C:\\WINDOWS\\system32\\inetsrv\\asp.dll,5,GET,HEAD,POST,TRACE\r\n.asa,C:\\WINDOWS\\system32\\inetsrv\\asp.dll,5,GET,HEAD,POST,TRACE\r\n.idc,C:\\WINDOWS\\system32\\inetsrv\\httpodbc.dll,5,GET,POST\r\n.shtm,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET,POST\r\n.shtml,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET,POST\r\n.stm,C:\\WINDOWS\\system32\\inetsrv\\ssinc.dll,5,GET,POST\r\n.asax,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.ascx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.ashx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.asmx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.aspx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.axd,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.vsdisco,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.rem,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.soap,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.config,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.cs,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.csproj,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.vb,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.vbproj,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.webinfo,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.licx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.resx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.resources,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.master,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.skin,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.compiled,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.browser,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.mdb,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.jsl,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.vjsproj,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.sitemap,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.msgx,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.ad,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.dd,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.ldd,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.sd,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.cd,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.adprototype,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.lddprototype,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.sdm,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.sdmDocument,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.ldb,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.mdf,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.ldf,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.java,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.exclude,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.refresh,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,5,GET,HEAD,POST,DEBUG\r\n.svc,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.xoml,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG\r\n.rules,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG";

        /// <summary>
        /// 创建一个新的WEB站点
        /// </summary>
        /// <param name="ws">WebSite类实例，其中包含了站点的各种属性</param>
        public static void CreateWebSite(WebSite ws)
        {
            // root is the W3SVC service node, and the new site is created under it with the
            // numeric ID as its name.
            DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC");
            // The ID is one past the highest existing site ID. It is written back to ws before any
            // change is made, so the ref overload can read it afterwards.
            int SiteID=GetNextAvailableSiteID();
            ws.SiteID = SiteID.ToString ();
            // ADSI Create returns the new IIsWebServer object; the Put calls below only stage
            // values on it until SetInfo writes them.
            DirectoryEntry newsite = (DirectoryEntry)root.Invoke("Create", "IIsWebServer", SiteID);
            // Reading ws.ServerComment throws when it is an empty string, and that read happens
            // after Create has already been invoked.
            newsite.Invoke("Put", "ServerComment", ws.ServerComment);
            newsite.Invoke("Put", "KeyType", "IIsWebServer"); // It's case sensitive
            // MaxBandwidth holds the value its setter already multiplied by 1024, or the unscaled
            // default when the setter was never called.
            newsite.Invoke("Put", "MaxBandwidth", ws.MaxBandwidth);
            newsite.Invoke("Put", "MaxConnections", ws.MaxConnections);
            newsite.Invoke("Put", "ServerState", 2);
            newsite.Invoke("Put", "ServerAutoStart", 1);
            newsite.Invoke("Put", "ServerSize", 1);
            // The calls from here to LogExtFileTimeTaken switch each extended log field on with 1
            // or off with 0; of these, only bytes received, site name and time taken are off.
            newsite.Invoke("Put", "LogExtFileDate", 1);
            newsite.Invoke("Put", "LogExtFileTime", 1);
            newsite.Invoke("Put", "LogExtFileClientIp", 1);
            newsite.Invoke("Put", "LogExtFileUserName", 1);
            newsite.Invoke("Put", "LogExtFileMethod", 1);
            newsite.Invoke("Put", "LogExtFileUriStem", 1);
            newsite.Invoke("Put", "LogExtFileUriQuery", 1);
            newsite.Invoke("Put", "LogExtFileHttpStatus", 1);
            newsite.Invoke("Put", "LogExtFileBytesSent", 1);
            newsite.Invoke("Put", "LogExtFileProtocolVersion", 1);
            newsite.Invoke("Put", "LogExtFileUserAgent", 1);
            newsite.Invoke("Put", "LogExtFileReferer", 1);
            newsite.Invoke("Put", "LogExtFileBytesRecv", 0);
            newsite.Invoke("Put", "LogExtFileSiteName", 0);
            newsite.Invoke("Put", "LogExtFileTimeTaken", 0);
            newsite.Invoke("Put", "LogFileLocaltimeRollover", 1);
            newsite.Invoke("Put", "EnableDefaultDoc", 1);
            // SetInfo writes the staged Put values, so the site exists before ServerBindings is
            // written through the Properties cache and committed.
            newsite.Invoke("SetInfo", null);
            // ServerBindings yields one "IP:Port:Domain" string per domain, and reading it throws
            // if ws.Domains was never assigned.
            newsite.Properties["ServerBindings"].Value = ws.ServerBindings;
            newsite.CommitChanges();
            // The Root virtual directory is added as a child of newsite, which is why the site is
            // committed first.
            DirectoryEntry vDir = newsite.Children.Add("Root", "IISWebVirtualDir");
            // With the WebSite defaults this is AccessRead | AccessScript, which is 1 | 512 = 513.
            vDir.Properties["AccessFlags"][0] = ws.AccessFlags;                              //访问权限 0x00000201
            vDir.Properties["AppFriendlyName"][0] =ws.AppName;                       //默认应用程序名称
            vDir.Properties["AppIsolated"][0] = 2;
            vDir.Properties["AppPoolId"][0] = ws.AppPoolId;                    //库存应用程序池ID 
            // AppRoot is this Root directory's own configuration path, built from the same ID; for
            // example, site 6 gives /LM/W3SVC/6/Root.
            vDir.Properties["AppRoot"][0] = "/LM/W3SVC/" + SiteID + "/Root";
            vDir.Properties["DefaultDoc"].Value = ws.DefaultDoc;	//默认文档
            // The PhysicalPath getter throws when the path is an empty string.
            vDir.Properties["Path"][0] = ws.PhysicalPath;	                            //物理路径
            vDir.Properties["AspEnableParentPaths"][0] = true;
            // The anonymous user name and password are written only when non-empty. Their defaults
            // are empty strings, so a WebSite that never sets them leaves those properties
            // untouched.
            if (ws.AnonymousUserName != string.Empty)
            {
                vDir.Properties["AnonymousUserName"][0] = ws.AnonymousUserName;                        //匿名用户名
            }
            if (ws.AnonymousUserPass != string.Empty)
            {
                vDir.Properties["AnonymousUserPass"][0] = ws.AnonymousUserPass;                                     //匿名密码
            }
            // Splitting on CRLF with RemoveEmptyEntries gives one entry per mapping and drops
            // blank segments; for example, "a\r\n\r\nb\r\n" becomes ["a", "b"].
            vDir.Properties["ScriptMaps"].Value = ws.Scripts.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The virtual directory is committed first, and then the site once more.
            vDir.CommitChanges();
             newsite.CommitChanges();
           
        }

        /// <summary>
        /// Finds every IIsWebServer whose ServerComment equals siteName and sets its Root
        /// directory's access flags to read plus script, the value 513.
        /// </summary>
        public static void ChangeWebSiteAccess(string siteName)
        {
            DirectoryEntry root = new DirectoryEntry("IIS://localhost/w3svc");

            foreach (DirectoryEntry subdir in root.Children)
            {
                // Only children of class IIsWebServer are sites; other W3SVC children, such as
                // AppPools, are skipped.
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    // Convert.ToString turns a missing ServerComment into an empty string, so such
                    // a site never matches a non-empty name.
                    if (Convert.ToString(subdir.Properties["ServerComment"].Value) == siteName)
                    {
                        // The child's Name is the numeric site ID, which the long overload parses
                        // to build the site path.
                        ChangeWebSiteAccess( long.Parse(subdir.Name));
                        DirectoryEntry AppService = new DirectoryEntry("IIS://localhost/w3svc/" + subdir.Name.ToString());
                        DirectoryEntry vDirRoot = AppService.Children.Find("Root", "IISWebVirtualDir");

                        vDirRoot.Properties["AccessFlags"][0] = AccessFlagsType.AccessRead | AccessFlagsType.AccessScript;                                   //访问权限 0x00000201
                        vDirRoot.CommitChanges();
                        AppService.CommitChanges();

                    }
                }
            }
        }

        /// <summary>
        /// 更新WEB站点的信息,包括IP,域名,PortNumber,应用程序池ID占库存
        /// </summary>
        /// <param name="ws">WebSite类实例，其中包含了站点的各种属性</param>
        public static void ChangeWebSite(WebSite ws)
        {
            DirectoryEntry root = new DirectoryEntry("IIS://localhost/w3svc");

            // Every site whose ServerComment equals ws.ServerComment is updated, not only the
            // first one. A site without a ServerComment is skipped.
            foreach (DirectoryEntry subdir in root.Children)
            {
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    if (Convert.ToString(subdir.Properties["ServerComment"].Value) == ws.ServerComment)
                    {
                        DirectoryEntry newsite = new DirectoryEntry("IIS://localhost/w3svc/" + subdir.Name.ToString());
                        // Only ServerBindings and MaxConnections are replaced on the site itself;
                        // ServerComment, bandwidth and the logging settings keep their stored
                        // values.
                        newsite.Properties["ServerBindings"].Value = ws.ServerBindings;
                        newsite.Properties["MaxConnections"].Value = ws.MaxConnections;
                        newsite.CommitChanges();

                        // On the existing Root directory only the anonymous password, the default
                        // document list and the script maps are changed; the anonymous user name
                        // is not written here.
                        DirectoryEntry vDir = newsite.Children.Find("Root","IISWebVirtualDir");
                        // An empty password leaves the stored password in place.
                        if (ws.AnonymousUserPass != string.Empty)
                        {
                            vDir.Properties["AnonymousUserPass"][0] = ws.AnonymousUserPass;                                     //匿名密码
                        }
                        vDir.Properties["DefaultDoc"].Value = ws.DefaultDoc;	//默认文档
                        vDir.Properties["ScriptMaps"].Value = ws.Scripts.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        vDir.CommitChanges();
                        newsite.CommitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// 更新IP
        /// </summary>
        /// <param name="IP"></param>
        public static void ChangeAllSiteIP(string IP)
        {
            // Rewrites the IP part of every binding of every site, keeping each binding's port and
            // host header.
            DirectoryEntry root = new DirectoryEntry("IIS://localhost/w3svc");

            foreach (DirectoryEntry subdir in root.Children)
            {
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    DirectoryEntry newsite = new DirectoryEntry("IIS://localhost/w3svc/" + subdir.Name.ToString());
                    // A single-valued property returns a string while a multi-valued one returns
                    // object[], so the two shapes are handled separately.
                    if (newsite.Properties["ServerBindings"].Count == 1)
                    {
                        string serverbinding = (string)newsite.Properties["ServerBindings"].Value;
                        // Everything before the first colon is cut, and IP is put in its place:
                        // "old:80:host" with IP "new" becomes ":80:host" and then "new:80:host". A
                        // binding without a colon makes IndexOf return -1, and Remove then throws
                        // ArgumentOutOfRangeException.
                        serverbinding = serverbinding.Remove(0, serverbinding.IndexOf(":"));
                        serverbinding = serverbinding.Insert(0, IP);
                        newsite.Properties["ServerBindings"].Value = serverbinding;
                    }
                    else
                    {
                        // s has one slot per existing binding, so the rewritten list keeps the
                        // same count and order.
                        string[] s = new string[newsite.Properties["ServerBindings"].Count];
                        object ori = newsite.Properties["ServerBindings"].Value;
                        int i = 0;
                        foreach (object o in (object[])ori)
                        {
                            string oo = (string)o;
                            oo = oo.Remove(0, oo.IndexOf(":"));
                            oo = oo.Insert(0, IP);
                            s[i] = oo;
                            i++;
                        }
                        newsite.Properties["ServerBindings"].Value = s;
                    }
                    // Each site is committed on its own, so if a later site throws, the earlier
                    // sites stay changed.
                    newsite.CommitChanges();
                }
            }
        }
        /// <summary>
        /// 删除指定的WEB站点
        /// </summary>
        /// <param name="siteName"></param>
        public static void DeleteWebSite(string siteName)
        {
            string siteId = GetWebSiteNum(siteName);
            DeleteWebSite(long.Parse(siteId));
        }
        /// <summary>
        /// 启动站点
        /// </summary>
        /// <param name="siteName"></param>
        public static void StartWebSite(string siteName)
        {
            // An unknown name resolves to site 0 in the same way, and the bool from the long
            // overload is not passed back.
            string siteId = GetWebSiteNum(siteName);
            StartWebSite(long.Parse(siteId));
        }
        /// <summary>
        /// 站点当前状态
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public static int WebSiteState(string siteName)
        {
            // An unknown name resolves to site 0, and the state read is that path's ServerState.
            string siteId = GetWebSiteNum(siteName);
            return WebSiteState(long.Parse(siteId));
        }

        /// <summary>
        /// 停止站点
        /// </summary>
        /// <param name="siteName"></param>
        public static void StopWebSite(string siteName)
        {
            // An unknown name resolves to site 0, and the bool from the long overload is
            // discarded.
            string siteId = GetWebSiteNum(siteName);
            StopWebSite(long.Parse(siteId));
        }

        /// <summary>
        /// 判断IIS中是否存在该站点
        /// </summary>
        /// <param name="siteName"></param>
        /// <returns></returns>
        public static bool IsExists(string siteName)
        {
            string siteComment;
            string oPath = "IIS://localhost/w3svc";
            DirectoryEntry root = new DirectoryEntry(oPath);
            // Returns on the first IIsWebServer whose ServerComment equals siteName; string == is
            // an ordinal, case-sensitive comparison.
            foreach (DirectoryEntry subdir in root.Children)
            {
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    // A site without a ServerComment is skipped rather than compared.
                    if (subdir.Properties["ServerComment"].Value != null)
                    {
                        siteComment = subdir.Properties["ServerComment"].Value.ToString();

                        if (siteComment == siteName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否有相同的域名站点
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static bool IsDomainExist(string domain)
        {
            // domain must use commas between its parts, because stored colons are replaced before
            // the comparison; for example, ",80,host" matches the stored binding ":80:host".
            string siteBinding;
            string oPath = "IIS://localhost/w3svc";
            DirectoryEntry root = new DirectoryEntry(oPath);
            foreach (DirectoryEntry subdir in root.Children)
            {
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    object bindings = subdir.Properties["ServerBindings"].Value;
                    // One binding is a string, several an object[]. Colons become commas, and a
                    // binding counts only when it equals the domain argument as a whole.
                    foreach (object binding in bindings as object[] ?? new object[] { bindings })
                    {
                        // A null binding gives a null siteBinding, which equals only a null domain
                        // argument.
                        siteBinding = binding == null ? null : binding.ToString().Replace(':', ',');

                        if (siteBinding == domain)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 得到站点编号字符串
        /// </summary>
        /// <param name="siteName">站点显示名称</param>
        /// <returns></returns>
        public static string GetWebSiteNum(string siteName)
        {
            // Returns the Name of the first matching IIsWebServer, which is its numeric site ID as
            // a string, such as "6". "0" means no site matched, and the name-based wrappers parse
            // it as site 0.
            string siteComment;
            string oPath = "IIS://localhost/w3svc";
            DirectoryEntry root = new DirectoryEntry(oPath);
            foreach (DirectoryEntry subdir in root.Children)
            {
                if (subdir.SchemaClassName == "IIsWebServer")
                {
                    if (subdir.Properties["ServerComment"].Value != null)
                    {
                        siteComment = subdir.Properties["ServerComment"].Value.ToString();

                        if (siteComment == siteName)
                        {
                            return subdir.Name;
                        }
                    }
                }
            }
            return "0";
        }


        /// <summary>
        /// 创建一个新站点的虚拟目录
        /// </summary>
        /// <param name="siteName"></param>
        /// <param name="vDirName"></param>
        /// <param name="physicalPath"></param>
        public static void CreateVirtualDir(string siteName, string vDirName, string physicalPath)
        {
            string siteID = GetWebSiteNum(siteName);
            string newRootPath = "IIS://localhost/W3SVC/" + siteID + "/Root";
            DirectoryEntry rootFolder = new DirectoryEntry(newRootPath);
            // The new child's class comes from Root's own class name, with "Service" replaced by
            // "VirtualDir". For a Root of class IIsWebVirtualDir the name contains no "Service"
            // and is used as it is.
            string classType = rootFolder.SchemaClassName.ToString();
            if ((classType.EndsWith("Server")) || (classType.EndsWith("VirtualDir")))
            {
                DirectoryEntries newSite = rootFolder.Children;
                DirectoryEntry NewvDir = newSite.Add(vDirName, classType.Replace("Service", "VirtualDir"));
                NewvDir.Properties["Path"][0] = physicalPath;
                NewvDir.Properties["AccessScript"][0] = true;
                NewvDir.Properties["AppFriendlyName"][0] = vDirName;
                NewvDir.Properties["AppIsolated"][0] = "1";
                // AppRoot is set to the site's Root path rather than to the new directory's own
                // path.
                NewvDir.Properties["AppRoot"][0] = "/LM/W3SVC/" + siteID + "/Root";
                NewvDir.CommitChanges();
            }
            else
                throw new Exception("不是有效的虚拟目录或站点");
        }


        /// <summary>
        /// 是否存在指定的应用程序池
        /// </summary>
        /// <param name="appPoolName"></param>
        public static bool IsExistsAppPool(string appPoolName)
        {
            // Both a null result from Find and any exception give false, so a missing pool and a
            // failed lookup look the same to the caller.
            DirectoryEntry appPools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
            try
            {
                if (appPools.Children.Find(appPoolName, "IIsApplicationPool") != null)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 创建一个应用程序池
        /// </summary>
        /// <param name="appPoolName"></param>
        public static void CreateAppPool(string appPoolName)
        {
            // Every exception is swallowed, so a failing Add or CommitChanges returns silently;
            // IsExistsAppPool can confirm whether the pool was made.
            try
            {
                DirectoryEntry appPools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                DirectoryEntry appPool = appPools.Children.Add(appPoolName, "IIsApplicationPool");
                appPool.CommitChanges();
            }
            catch
            {
            }
        }
        /// <summary>
        ///  删除指定应用程序池
        /// </summary>
        /// <param name="appPoolName"></param>
        public static void DeleteAppPool(string appPoolName)
        {
            // Exceptions are swallowed, so a pool that cannot be found or removed returns without
            // any signal.
            try
            {
                DirectoryEntry appPools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                DirectoryEntry appPool = appPools.Children.Find(appPoolName, "IIsApplicationPool");
                // The entry found above is removed from the parent's children, and the removal is
                // committed on the AppPools node.
                appPools.Children.Remove(appPool);
                appPools.CommitChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 将一个应用程序池分配给一个站点的虚拟目录
        /// </summary>
        /// <param name="siteName"></param>
        /// <param name="vDirName"></param>
        /// <param name="appPoolName"></param>
        public static void AssignVDirToAppPool(string siteName, string vDirName, string appPoolName)
        {
            // The target is Root/vDirName under the site, and an unknown siteName resolves to site
            // 0.
            string siteID = GetWebSiteNum(siteName);
            DirectoryEntry folder = new DirectoryEntry("IIS://localhost/W3SVC/" + siteID + "/Root/" + vDirName);
            string classType = folder.SchemaClassName.ToString();
            if ((classType.EndsWith("VirtualDir")))
            {
                // AppCreate3 receives the pool name as its second argument, which ties the new
                // application to appPoolName.
                object[] vParams = new object[3];
                vParams[0] = 0;
                vParams[1] = appPoolName;
                vParams[2] = true;
                folder.Invoke("AppCreate3", vParams);
                // AppIsolated is set after AppCreate3 and saved by the following CommitChanges;
                // any class not ending in VirtualDir throws instead.
                folder.Properties["AppIsolated"][0] = "2";
                folder.CommitChanges();
            }
            else
                throw new Exception("不是有效的虚拟目录");
        }
        /// <summary>
        ///  Find the next available site ID
        /// </summary>
        /// <returns></returns>
        private static int GetNextAvailableSiteID()
        {
            // Scans all site IDs and returns one more than the highest, or 1 when no site exists.
            DirectoryEntry w3svc = new DirectoryEntry("IIS://localhost/W3SVC");
            int maxID = 1;
            foreach (DirectoryEntry site in w3svc.Children)
            {
                if (site.SchemaClassName == "IIsWebServer")
                {
                    // Site names are numeric IDs; a non-numeric IIsWebServer name would make
                    // Convert.ToInt32 throw FormatException.
                    int id = Convert.ToInt32(site.Name);
                    // For example, sites 1, 2 and 5 move maxID to 2, 3 and then 6; gaps such as 3
                    // and 4 are not reused.
                    if (id >= maxID)
                        maxID = id + 1;
                }
            }
            return maxID;
        }
        /// <summary>
        ///  启动本地IIS程序
        /// </summary>
        public static void StartIIS()
        {
            // Runs iisreset /start in a hidden window and blocks until it exits. The exit code is
            // not read, and Close releases the Process resources.
            Process p = new Process();
            p.StartInfo.FileName = "iisreset.exe";
            p.StartInfo.Arguments = "/start";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
            p.Close();
        }
        /// <summary>
        /// 停止本地IIS程序
        /// </summary>
        public static void StopIIS()
        {
            // Runs iisreset /stop the same way, hidden and blocking until it exits, without
            // reading the exit code.
            Process p = new Process();
            p.StartInfo.FileName = "iisreset.exe";
            p.StartInfo.Arguments = "/stop";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
            p.Close();
        }
        /// <summary>
        /// 创建备份文件
        /// </summary>
        /// <param name="bf"></param>
        public static void BackupIISConfig(BackupFile bf)
        {
            // Calls Backup on the root IIS node with file name, version and flags in that order.
            // With the BackupFile defaults this uses the next-version value and the overwrite
            // flag.
            DirectoryEntry de = new DirectoryEntry("IIS://localhost");
            de.Invoke("Backup", new object[]{                                          
                bf.FileName,                           // 0 待备份的文件名               
                bf.VersionNum,                                   // 1 备份文件的版本                               
                bf.Flags   // 备份标志
            });  
        }
        /// <summary>
        /// 还原备份文件
        /// </summary>
        /// <param name="fileName">备份文件名称</param>
        /// <param name="versionNum">备份文件版本</param>
        public static void RestoreIISConfig(string fileName, uint versionNum)
        {
            // fileName and versionNum name a backup made with BackupIISConfig; the flags argument
            // is fixed at 0 here.
            DirectoryEntry de = new DirectoryEntry("IIS://localhost");
            de.Invoke("Restore", new object[]{                                          
                fileName,                           // 0 备份文件名               
                versionNum,                                   // 1 备份文件的版本                               
                0   // 备份标志
            });
        }
        /// <summary>
        /// web服务器安全检查兼容函数定义
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="SiteID"></param>
        /// <returns></returns>
        public static bool CreateWebSite(WebSite ws, ref string SiteID)
        {
            // CreateWebSite has already written the new ID into ws.SiteID, so it is copied out
            // here. The result is true whenever CreateWebSite did not throw.
            CreateWebSite(ws);
            SiteID = ws.SiteID;
            return true;

        }
        /// <summary>
        /// Addresses the site directly by numeric ID and sets its Root access flags to 513; the
        /// result is true unless an exception is thrown first.
        /// </summary>
        public static bool ChangeWebSiteAccess(long siteID)
        {
            DirectoryEntry AppService = new DirectoryEntry("IIS://localhost/w3svc/" + siteID.ToString());
            DirectoryEntry vDirRoot = AppService.Children.Find("Root", "IISWebVirtualDir");

            vDirRoot.Properties["AccessFlags"][0] = AccessFlagsType.AccessRead | AccessFlagsType.AccessScript;                                   //访问权限 0x00000201
            vDirRoot.CommitChanges();
            AppService.CommitChanges();

            return true;
        }
        /// <summary>
        /// web服务器安全检查兼容函数定义
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="nothing"></param>
        /// <returns></returns>
        public static bool ChangeWebSite(WebSite ws, object nothing)
        {
                        DirectoryEntry newsite = new DirectoryEntry("IIS://localhost/w3svc/" + ws.SiteID);
            newsite.Properties["ServerBindings"].Value = ws.ServerBindings;
            newsite.Properties["MaxConnections"].Value = ws.MaxConnections;
            newsite.CommitChanges();

            DirectoryEntry vDir = newsite.Children.Find("Root", "IISWebVirtualDir");
            if (ws.AnonymousUserPass != string.Empty)
            {
                vDir.Properties["AnonymousUserPass"][0] = ws.AnonymousUserPass;                                     //匿名密码
            }
            vDir.Properties["DefaultDoc"].Value = ws.DefaultDoc;	//默认文档
            vDir.Properties["ScriptMaps"].Value = ws.Scripts.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            vDir.CommitChanges();
            newsite.CommitChanges();
            return true;
        }
        public static bool DeleteWebSite(long siteNum)
        {
            // The site is deleted by removing its entry from the W3SVC children and committing the
            // parent node.
            const string ParentPath = "IIS://localhost/w3svc";
            // Any failure, including a site that does not exist, gives false.
            try
            {
                string Path = string.Format("IIS://localhost/w3svc/{0}", siteNum);
                DirectoryEntry oSiteToDelete = new DirectoryEntry(Path);
                DirectoryEntry oSites = new DirectoryEntry(ParentPath);
                oSites.Children.Remove(oSiteToDelete);
                oSites.CommitChanges();
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Invokes the ADSI Start method on the site; any exception gives false.
        /// </summary>
        public static bool StartWebSite(long siteNum)
        {
            string Path = string.Format("IIS://localhost/w3svc/{0}", siteNum);
            DirectoryEntry Website = new DirectoryEntry(Path);
            try
            {
                Website.Invoke("Start", null);
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Invokes the ADSI Stop method on the site; any exception gives false.
        /// </summary>
        public static bool StopWebSite(long siteNum)
        {
            string Path = string.Format("IIS://localhost/w3svc/{0}", siteNum);
            DirectoryEntry Website = new DirectoryEntry(Path);
            try
            {
                Website.Invoke("Stop", null);
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }
        public static int WebSiteState(long siteNum)
        {
            string Path = string.Format("IIS://localhost/w3svc/{0}", siteNum);
            DirectoryEntry Website = new DirectoryEntry(Path);
            // A missing ServerState value converts to 0, because Convert.ToInt32(null) returns 0.
            return Convert.ToInt32(Website.Properties["ServerState"].Value);
        }

        /// <summary>
        /// Holds the settings for one site. The properties simply pass values through, except
        /// MaxBandwidth, PhysicalPath, ServerComment and the computed ServerBindings. A new
        /// instance already has port 80, DefaultAppPool, read plus script access and the full
        /// SCRIPT_MAPS list.
        /// </summary>
        public class WebSite
        {
            /// <summary>
            /// These three fields have no initialiser and start as null; only an empty string, not
            /// null, makes the ServerComment and PhysicalPath getters throw.
            /// </summary>
            private string _ServerComment;//注释，这里可以认为是站点名称
            private List<string> _Domains;//域名列表
            private string _PhysicalPath;//物理路径

            public string SiteID
            {
                get
                {
                    return _SiteID;
                }
                set { _SiteID = value; }
            }
            public string Scripts
            {
                get { return _scripts; }
                set { _scripts = value; }
            }
            public string DefaultDoc
            {
                get { return _DefaultDoc; }
                set { _DefaultDoc = value; }
            }
            public AccessFlagsType AccessFlags
            {
                get { return _AccessFlags; }
                set { _AccessFlags = value; }
            }
            public int ConnectionTimeout
            {
                get { return _ConnectionTimeout; }
                set { _ConnectionTimeout = value; }
            }
            public string AnonymousUserPass
            {
                get { return _AnonymousUserPass; }
                set { _AnonymousUserPass = value; }
            }
            public string AnonymousUserName
            {
                get { return _AnonymousUserName; }
                set { _AnonymousUserName = value; }
            }
            public UInt32 MaxConnections
            {
                get { return _MaxConnections; }
                set { _MaxConnections = value; }
            }
            public UInt32 MaxBandwidth
            {
                get { return _MaxBandwidth; }
                // The setter stores the value times 1024, so setting 100 stores 102400, and the
                // getter then returns 102400, not 100. The default 0xFFFFFFFF is stored directly
                // and is not scaled.
                set { _MaxBandwidth = value*1024; }
            }
            public string AppPoolId
            {
                get { return _AppPoolId; }
                set { _AppPoolId = value; }
            }
            public string AppName
            {
                get { return _AppName; }
                set { _AppName = value; }
            }

            public string PhysicalPath
            {
                get
                {
                    // Only string.Empty throws; an unset path is null and is returned as it is.
                    if (_PhysicalPath == string.Empty)
                        throw new Exception("站点虚拟目录路径不能为空");
                    return _PhysicalPath;
                }
                set { _PhysicalPath = value; }
            }
            public List<string> IP
            {
                get { return _IP; }
                set { _IP = value; }
            }
            public List<string> Domains
            {
                get { return _Domains; }
                set { _Domains = value; }
            }
            public int Port
            {
                get { return _Port; }
                set { _Port = value; }
            }

            /// <summary>
            /// The array has one slot per domain, and IP[i] pairs with Domains[i]: IP ["a"], Port
            /// 80 and Domains ["d"] give ["a:80:d"]. When IP has fewer entries than Domains, the
            /// loop stops early and the remaining slots stay null; extra IP entries are ignored.
            /// </summary>
            public string[] ServerBindings
            {
                get
                {
                    // Domains must be assigned before this getter runs, because its field starts
                    // as null.
                    string[] sb = new string[Domains.Count];
                    for (int i = 0; i < Domains.Count && i < IP.Count; i++)
                    {
                        sb[i] = IP[i] + ":" + Port + ":" + Domains[i];
                    }
                    return sb;
                }
            }
            public String ServerComment
            {
                get
                {
                    // As with PhysicalPath, only an empty string throws here; a name that was
                    // never set is returned as null.
                    if (_ServerComment == string.Empty)
                        throw new Exception("站点描述不能为空");
                    return _ServerComment;
                }
                set { _ServerComment = value; }
            }
            /// <summary>
            /// The fields below are initialised where they are declared, which gives every new
            /// WebSite its defaults.
            /// </summary>
            private string _SiteID = "0";//站点编号
            private int _Port = 80;//端口号
            private List<string> _IP = new List<string>();//站点监听的Ip地址
            private string _AppName = "默认应用程序";//应用程序名称
            private string _AppPoolId = "DefaultAppPool";//应用程序池ID
            /// <summary>
            /// 0xFFFFFFFF is the largest UInt32 value, used for both bandwidth and connections.
            /// </summary>
            private UInt32 _MaxBandwidth = 0xFFFFFFFF;//最大带宽
            private UInt32 _MaxConnections = 0xFFFFFFFF;//最大连接数                         
            private string _AnonymousUserName = "";//匿名登陆名      
            private string _AnonymousUserPass = "";//匿名登陆密码        
            private int _ConnectionTimeout = 900;//连接超时参数
            private string _DefaultDoc = "index.aspx,Default.aspx,Default.htm,Default.asp,index.htm,iisstart.htm";//默认文档
            /// <summary>
            /// AccessRead | AccessScript is 1 | 512 = 513, the same value that ChangeWebSiteAccess
            /// writes.
            /// </summary>
            private AccessFlagsType _AccessFlags = AccessFlagsType.AccessRead | AccessFlagsType.AccessScript;
            /// <summary>
            /// Scripts starts as the full SCRIPT_MAPS string; assigning a shorter CRLF-separated
            /// string reduces the mappings that CreateWebSite and ChangeWebSite write.
            /// </summary>
            private string _scripts = SCRIPT_MAPS;
        }


        /// <summary>
        /// Passed as the flags argument of the Backup call. Each value is a distinct bit, so they
        /// can be combined with |; for example, 0x1 | 0x2 = 0x3.
        /// </summary>
        public enum BackupFlags : uint
        {
            MD_BACKUP_SAVE_FIRST = 0x00000002,     // 保存文件
            MD_BACKUP_FORCE_BACKUP = 0x00000004,   // 强制备份
            MD_BACKUP_OVERWRITE = 0x00000001       // 保存文件并覆盖原来的备份文件，版本号仍为MD_BACKUP_NEXT_VERSION
        }

        /// <summary>
        /// Carries the three arguments of BackupIISConfig; FileName has no default and starts as
        /// null.
        /// </summary>
        public class BackupFile
        {
            private string _FileName;
            private uint _VersionNum = 0xffffffff; // MD_BACKUP_NEXT_VERSION
            private BackupFlags _Flags = BackupFlags.MD_BACKUP_OVERWRITE;

            public BackupFlags Flags
            {
                get { return _Flags; }
                set { _Flags = value; }
            }
            public uint VersionNum
            {
                get { return _VersionNum; }
                set { _VersionNum = value; }
            }
            /// <summary>
            /// 备份配置文件名称
            /// </summary>
            public string FileName
            {
                get { return _FileName; }
                set { _FileName = value; }
            }
        }

        /// <summary>
        /// Each member is a single bit, so members combine with |; for example, AccessRead |
        /// AccessWrite | AccessScript = 1 + 2 + 512 = 515. The combined value is written as it is
        /// to the AccessFlags property.
        /// </summary>
        public enum AccessFlagsType : uint
        {
            AccessExecute = 4,
            AccessNoPhysicalDir = 32768,
            AccessNoRemoteExecute = 8192,
            AccessNoRemoteRead = 4096,
            AccessNoRemoteScript = 16384,
            AccessNoRemoteWrite = 1024,
            AccessRead = 1,
            AccessScript = 512,
            AccessSource = 16,
            AccessWrite = 2
        }
    }
}
