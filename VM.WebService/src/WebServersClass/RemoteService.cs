/*
 * Routes every call for site, application pool, user, FTP-account, directory and backup management
 * to one shared RemotingService object that lives in another process, reached over an IPC channel.
 * A static constructor registers the channel and the client type once, then creates the proxy that
 * all static methods share. Most methods pass their arguments and results straight through. The
 * start and stop methods pair the IIS site with the ServU user of the same name and undo the first
 * step when the second fails, so both are left in the same state.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Data;
namespace VirtualMachine.WebServersClass
{
    /// <summary>
    /// Static facade with no instance state, so callers never touch the remoting setup themselves.
    /// </summary>
    public class RemoteService
    {
        /// <summary>
        /// Created once by the static constructor and shared by every call in the AppDomain; calls
        /// on it cross the IPC channel, so any of them can throw if the server process is not
        /// listening.
        /// </summary>
        public static VirtualMachine.RemotingControlClass.RemotingService service;
        /// <summary>
        /// Runs once, before the first use of any static member, so channel and type registration
        /// cannot repeat; if it throws, every later use of the class fails with a
        /// TypeInitializationException.
        /// </summary>
        static RemoteService()
        {
            //注册IPC通道
            IpcChannel ipcChannel = new IpcChannel();
            // The channel must be registered before the type entry, or calls through the proxy
            // would have no transport to travel on.
            ChannelServices.RegisterChannel(ipcChannel);
            //注册出场类应该与出场所使用的.net类型的名称相一致
            WellKnownClientTypeEntry wellKnownClientTypeEntry = new WellKnownClientTypeEntry(typeof(VirtualMachine.RemotingControlClass.RemotingService), @"ipc://TestChannel/RemotingService.rem");
            // After this registration, `new RemotingService()` in this AppDomain yields a proxy to
            // the object published at this URL rather than a local instance.
            RemotingConfiguration.RegisterWellKnownClientType(wellKnownClientTypeEntry);

            // Must follow the registration above; created earlier, it would be an ordinary local
            // object.
            service = new VirtualMachine.RemotingControlClass.RemotingService();
        }
        public static bool CreateIISSite(string siteName, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string defdoc, ref string ErrorMessage, string usergroup, string appPoolName, List<string> scripts)
        {
            // Passes ErrorMessage by ref so the server's error text reaches the caller when the
            // result is false.
            return service.CreateIISSite(siteName, password, size, connects, domain, createDate, stopDate, script, banonymous, state, filePath, remark, defdoc, ref ErrorMessage, usergroup, appPoolName, scripts); ;
        }
        public static bool CreateIISSite(string siteName, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string defdoc, ref string ErrorMessage, string usergroup, string appPoolName, List<string> scripts, ref string siteId)
        {
            // Same as the overload above, but it also hands back the new site's id through siteId.
            return service.CreateIISSite(siteName, password, size, connects, domain, createDate, stopDate, script, banonymous, state, filePath, remark, defdoc, ref ErrorMessage, usergroup, appPoolName, scripts, ref siteId); ;
        }
        public static string CreateSingleSite(string siteName, string password, string size, string connects, string domain, string createDate, string stopDate, string script, string banonymous, string state, string filePath, string remark, string indexes, string appPoolName, List<string> scripts)
        {
            return service.CreateSingleSite(siteName, password, size, connects, domain, createDate, stopDate, script, banonymous, state, filePath, remark, indexes, appPoolName, scripts); ;
        }
        public static string GetSiteID(string name)
        {
            return service.GetIISSiteID(name);
        }
        public static bool DeleteIISSite(string name, string dirPath, bool bDelDir)
        {
            return service.DeleteIISSite(name, dirPath, bDelDir);
        }

        public static bool ChangeIISSite(string siteID, string name, string oldpassword, string password, string size, string connects, string domain, string script, string state, string Sindex, ref string Error_Message, List<string> theScripts)
        {
            return service.ChangeIISState(siteID, name, oldpassword, password, size, connects, domain, script, state, Sindex, ref Error_Message, theScripts);
        }

        public static bool ChangeAllIISSitesIP(string IP, ref string Error_Message)
        {
            return service.ChangeAllSitesIP(IP, ref Error_Message);
        }
        /// <summary>
        /// Starts the IIS site first, then the ServU user. If the site fails to start, it returns
        /// false and leaves the user alone. If the site starts but the user does not, it stops the
        /// site again and returns false. The result of that rollback stop is ignored.
        /// </summary>
        public static bool StartIISSite(string name)
        {
            bool flag = false;
            flag = service.StartIISSite(name);
            if (flag == true)
            {
                flag = service.StartServUUser(name);
                if (flag == false)
                {
                    service.StopIISSite(name);
                }
            }
            return flag;
        }
        /// <summary>
        /// Starts the site by its id but starts the user, and any rollback stop, by name. The
        /// outcomes match the name-only overload.
        /// </summary>
        public static bool StartIISSite(long siteId, string name)
        {
            bool flag = false;
            flag = service.StartIISSite(siteId);
            if (flag == true)
            {
                flag = service.StartServUUser(name);
                if (flag == false)
                {
                    service.StopIISSite(name);
                }
            }
            return flag;
        }
        /// <summary>
        /// Mirror of StartIISSite: it stops the site, then the ServU user. If the user fails to
        /// stop, it restarts the site by name and returns false, so a false result can still leave
        /// the site running.
        /// </summary>
        public static bool StopIISSite(string name)
        {
            bool flag = false;
            flag = service.StopIISSite(name);
            if (flag == true)
            {
                flag = service.StopServUUser(name);
                if (flag == false)
                {
                    service.StartIISSite(name);
                }
            }
            return flag;
        }
        /// <summary>
        /// Stops the site by its id; the user stop and the rollback restart both go by name.
        /// </summary>
        public static bool StopIISSite(long siteId, string name)
        {
            bool flag = false;
            flag = service.StopIISSite(siteId);
            if (flag == true)
            {
                flag = service.StopServUUser(name);
                if (flag == false)
                {
                    service.StartIISSite(name);
                }
            }
            return flag;
        }
        public static bool ResetDir(string filePath, string name)
        {
            return service.ResetDir(filePath, name);
        }
        /// <summary>
        /// Wraps the single name in a one-element array so it can use the batch call, which the
        /// array overload at CreateAppPool(string[]) also uses.
        /// </summary>
        public static bool CreateAppPool(string name)
        {
            return service.CreateAppPool(new string[] { name });
        }
        public static bool DeleteAppPool(string name)
        {
            return service.DeleteAppPool(new string[] { name });

        }
        public static bool IsDomainExist(string domain)
        {
            return service.IsDomainExist(domain);
        }
        public static bool ChangeGroupName(string oldname, string newname)
        {
            return service.ChangeGroupName(oldname, newname);
        }
        public static bool DeleteUser(string name)
        {
            return service.DeleteUser(name);
        }
        public static bool CreateUser(string name, string password, string comment, string groupname)
        {
            return service.CreateUser(name, password, comment, groupname);
        }
        public static bool StartIIS()
        {
            return service.StartIIS();
        }
        public static bool StopIIS()
        {
            return service.StopIIS();
        }
        public static bool CreateAppPool(string[] pools)
        {
            return service.CreateAppPool(pools);
        }

        public static bool DeleteAppPool(string[] pools)
        {
            return service.DeleteAppPool(pools);
        }
        public static bool ResumptionDirAccess(string[] siteNames)
        {
            return service.ResumptionDirAccess(siteNames);
        }
        public static bool StartServU()
        {
            return service.StartServU();
        }
        public static bool StopServU()
        {
            return service.StopServU();
        }
        public static bool CreateServUUser(string name, string password, string dir, string size)
        {
            return service.CreateServUUser(name, password, dir, size);
        }
        public static bool DeleteServUUser(string name)
        {
            return service.DeleteServUUser(name);
        }
        public static bool ChangeServUUserPassword(string name, string password)
        {
            return service.ChangeServUUserPassword(name, password);
        }
        public static bool ChangeServUUserSize(string name, string size)
        {
            return service.ChangeServUUserSize(name, size);
        }
        /// <summary>
        /// Forwards to IISBackup; bIISbackup is passed through unchanged.
        /// </summary>
        public static bool BackUp(string name, DataSet dataset, bool bIISbackup)
        {
            return service.IISBackup(name, dataset, bIISbackup);
        }
        public static bool DeleteBackup(string bname)
        {
            return service.DeleteBackup(bname);
        }
        public static bool DBBackup(string fileName, DataSet dataSet)
        {
            return service.DBBackup(fileName, dataSet);
            
        }
        public static bool CreateDir(string filePath)
        {
            return service.CreateDir(filePath);
        }
        public static bool DeleteDir(string filePath)
        {
            return service.DeleteDir(filePath);
        }

        /// <summary>
        /// Takes no arguments, so any check happens entirely on the server side of the channel.
        /// </summary>
        public static bool Authentication()
        {
            return service.Authentication();
        }
    }
}
