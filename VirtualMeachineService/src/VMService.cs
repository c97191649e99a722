/*
 * Runs as a Windows service that hosts an IPC remoting endpoint and, on a 50-second timer, carries
 * out a daily plan at a time supplied by the VMWeb web service. The constructor builds the channel
 * and timer, OnStart registers the channel and starts the timer, and OnStop unregisters the
 * channel and stops the timer. At the planned minute the tick deletes logs, stops IIS sites that
 * have passed their stop date or match a domain-length rule, starts an asynchronous update
 * download, and uploads the bug log by FTP. The update runs as a chain of delegates: downfile
 * fetches a descriptor XML, DowncompleteXML compares its version with config\version.txt, and if
 * it differs starts further downloads whose callbacks keep or run the files. planDone is the only
 * state kept between ticks.
 */
using System;
using System.Collections;
using System.ServiceProcess;
using System.Xml;
using System.Net;
using System.Threading;
using System.Text;
using System.IO;
using VirtualMachine.Bug;
using System.Data;
using System.Windows.Forms;
using System.Timers;
using VirtualMachine.RemotingControlClass;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Diagnostics;
using VirtualMeachineService.VMWeb;

namespace VirtualMeachineService
{
	/// <summary>
	/// Main passes an instance of this class to ServiceBase.Run, and the service control manager
	/// then calls OnStart and OnStop.
	/// </summary>
	public class VMService : System.ServiceProcess.ServiceBase
	{
        /// <summary>
        /// 定时器 
        /// </summary>
        private System.Timers.Timer timer1 = new System.Timers.Timer();
        /// <summary>
        /// 创建一个IpcChannel类的实例
        /// </summary>
        private IpcChannel serverChannel;
		/// <summary>
		/// 必需的设计器变量。 
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A new proxy is assigned on every tick and is only used within that tick.
        /// </summary>
        private VMWeb.VirtualMachineService serv;
        /// <summary>
        /// 计划任务最后执行的分钟 (定时器每50秒触发, 同一分钟只执行一次)
        /// </summary>
        private string planDone = "";

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Managed components are released only when called through Dispose(); the base call
			// runs in both cases.
			if (disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows 服务设计器生成的代码
		/// <summary>
		/// CanShutdown makes the service control manager notify the service at system shutdown;
		/// ServiceName matches the name the installer registers.
		/// </summary>
		private void InitializeComponent()
		{
            this.CanShutdown = true; 
			this.ServiceName = "VirtualMachineService";

		}

		#endregion
        /// <summary>
        /// 进程的主入口点
        /// </summary>
        static void Main()
        {
            // Run blocks until the service stops.
            ServiceBase.Run(new VMService());
        }

        /// <summary>
        /// 构造函数 
        /// </summary>
		public VMService()
		{
			// 该调用是 Windows 服务设计器所必需的。
			InitializeComponent();

			Hashtable properties = new Hashtable();
			properties["name"] = "ipc";
	        properties["authorizedGroup"] = "Everyone";
	        properties["portName"] = "TestChannel";
 
	        // Passing null for both sink providers gives the channel its default formatter sinks.
	        serverChannel = new IpcChannel(properties, null, null);

            //设置定时器到期时执行方法
            timer1.Elapsed += new ElapsedEventHandler(timer1_Tick);
            //设置重复时间
               timer1.Interval = 50000;
            //设置时间为可用的 
               timer1.Enabled = true;
		}

        /// <summary>
        /// 服务启动时调用的方法 
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // RemotingService is exposed as a singleton, so one instance serves every client call.
            registerChannel();
            timer1.Start();

        }
        /// <summary>
        /// 将监听通道进行注册
        /// </summary>
        private void registerChannel()
        {
            //进行通道注册
            ChannelServices.RegisterChannel(serverChannel);
            //注册出服务的内容
            //传入正确的参数格式：(对象的类型，路径，多线程类型)
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingService), "RemotingService.rem", WellKnownObjectMode.Singleton);
        }

        /// <summary>
        /// 将通道进行反注册
        /// </summary>
        private void unregisterChannel()
        {
            // Unregisters the same channel instance that OnStart registered.
            ChannelServices.UnregisterChannel(serverChannel);
        }


        /// <summary>
        /// 服务停止时调用的方法 
        /// </summary>
        protected override void OnStop()
        {
            unregisterChannel();
            timer1.Stop();
        }

        /// <summary>
        /// 定时器方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender,ElapsedEventArgs e)
        {
            try
            {
                // If the proxy cannot be created, the error is logged and the tick ends; the next
                // tick retries 50 seconds later.
                serv = new VMWeb.VirtualMachineService();
            }
            catch (Exception ex)
            {
                LogClass.WriteLog("VMService.cs", 96,ex.Message);
                return;
            }

            //获取日志固定时间
            string webTime = serv.GetPlanTimeState();
            // Only the exact text "Run" enables the plan; any other state skips the whole tick.
            if (webTime != "Run")
                return;
            string hourTime = serv.GetPlanTime();


            // The planned time is expected as hour:minute, for example "08:05", which splits into
            // "08" and "05".
            string[] hourtimes = (hourTime).Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);


            // A single leading zero is stripped so the text compares with the unpadded Hour and
            // Minute strings: "08" becomes "8", and "00" becomes "0", which matches midnight.
            if (hourtimes[0].StartsWith("0"))
            {
                hourtimes[0] = hourtimes[0].Remove(0, 1);
            }
            if (hourtimes[1].StartsWith("0"))
            {
                hourtimes[1] = hourtimes[1].Remove(0, 1);
            }

            if (hourtimes[0] == DateTime.Now.Hour.ToString())
            {
                // A 50-second interval means one clock minute can get two ticks, for example at
                // seconds 2 and 52. The stamp of the last run blocks the second one, and because
                // it includes the date, the same minute on the next day runs again.
                if (hourtimes[1] == DateTime.Now.Minute.ToString() && planDone != DateTime.Now.ToString("yyyyMMddHHmm"))
                {
                    planDone = DateTime.Now.ToString("yyyyMMddHHmm");
                    //删除日志

                    serv.DeleteLog();

                    // Both loops below read the first table, using columns SState, CreateDate,
                    // StopDate, SName and SDomain.
                    DataSet dsiis = serv.GetIISSite();
                  
                    foreach (DataRow row in dsiis.Tables[0].Rows)
                    {
                        // Rows whose SState is "0" are not checked for expiry.
                        if (row["SState"].ToString() == "0")
                        {
                            continue;
                        }

                        // When the two date texts are identical, the row is exempt from the expiry
                        // stop.
                        if (row["CreateDate"].ToString() == row["StopDate"].ToString())
                        {
                            continue;
                        }



                        // StopDate text must begin with year-month-day separated by '-'. Other
                        // formats make int.Parse or the array index throw, which ends the rest of
                        // this tick.
                        string[] dates = row["StopDate"].ToString().Split(' ');
                        string[] dates2 = dates[0].Split('-');
                        int ret = DateTime.Compare(DateTime.Now, new DateTime(int.Parse(dates2[0]),int.Parse(dates2[1]),int.Parse(dates2[2])));

                        // Now includes the time, while the stop date is taken at midnight, so ret
                        // is positive from 00:00 on the stop day itself. At 08:05 on that day the
                        // site is already stopped.
                        if (ret > 0)
                        {

                            //关闭站点
                            serv.StopIISSite(row["SName"].ToString(),"0");

                 

                        }
                        
                    }

                    // A second pass over the same rows stops every site in state "1" whose SDomain
                    // text is 12 characters or shorter, whatever its dates.
                    foreach (DataRow dr in dsiis.Tables[0].Rows)
                    {
                        if (dr["SDomain"].ToString().Length > 12)
                            continue;

                        if (dr["SState"].ToString() == "1")
                        {
                            serv.StopIISSite(dr["SName"].ToString(), "0");
                        }
                    }
                    // downloadMethod returns at once because the download runs on a pool thread;
                    // the FTP upload then runs on the timer thread.
                    downloadMethod();
                    UploadBugFile();

                }
            }
        }

        /// <summary>
        /// 上传日志文件到ftp
        /// </summary>
        private bool UploadBugFile()
        {
            // The method returns false when bug.txt is absent, and true only when the upload
            // reports success.
            bool ret = false;
            //查看是否存在
            if (!File.Exists(Application.StartupPath + "\\log\\bug.txt"))
                return ret;
            //取得ip地址
            ConfigFileClass.IsFileExist(Application.StartupPath + "\\Config\\ServerIP.txt", "vmService.cs", 180);
            // The whole content of ServerIP.txt is used as the FTP address.
            string IPAddress = File.ReadAllText(Application.StartupPath + "\\Config\\ServerIP.txt");

              
            //指定用户名
            string Username = "vmbug";
            //指定密码
            string Password = "<ftp-password>";
            //文件的路径
            string sourcePath = Application.StartupPath + "\\log\\bug.txt";
            //实例一个类
            FtpInfo ftp = FtpInfo.CreateFtpinfo(IPAddress, Username, Password, FtpMethod.ASCII);
            //上传文件
            IFtpUpload upload = FtpControl.CreateFtpUpload();
            string error = "";
            // Failure is reported both by the return value and by the message placed in error,
            // which is then logged.
            ret = upload.Upload(ftp,sourcePath,ref error);

            if (!ret)
            {
                LogClass.WriteLog("vmservice.cs", 192, error);
            }

            return ret;

        }
        /// <summary>
        /// 开启线程下载文件
        /// </summary>
        private void downloadMethod()
        {
            string vms;
            // The service locates its own directory from the running process list. If no process
            // has this name, the result is "" and no download starts.
            vms = GetProcessFile("VirtualMeachineService");
            if (vms != "")
            {
                vms = vms.Substring(0, vms.IndexOf("VirtualMeachineService.exe"));
                if (!System.IO.File.Exists(vms + "config\\url.txt"))
               {
                   LogClass.WriteLog("VMService.cs", 207, vms + "config\\url.txt文件丢失. VirtualMachineSerive无法启动下载");
                   return;
               }

               if (!System.IO.File.Exists(vms + "config\\version.txt"))
               {
                   LogClass.WriteLog("VMService.cs", 210, vms + "config\\version.txt文件丢失. VirtualMachineSerive无法启动下载");
                   return;
               }

               string url = System.IO.File.ReadAllText(vms + "config\\url.txt", System.Text.Encoding.Default);
      
               string version = System.IO.File.ReadAllText(vms + "config\\version.txt", System.Text.Encoding.Default);
               // The version becomes a query string. A url ending in "list.xml" with version "3"
               // becomes "list.xml?v=3", and downfile strips the query so the file is saved as
               // list.xml.
               url = url + "?v=" + version;

               DownloadDelegate down = new DownloadDelegate(downfile);
               // The delegate is passed as the async state so that the callback can call EndInvoke
               // on it; the same pattern is used for every download below.
               down.BeginInvoke(url,vms,new AsyncCallback(DowncompleteXML),down);
            }

        }

        //启动线程下载文件
        private delegate string DownloadDelegate(string url, string fileSavePath);

        /// <summary>
        /// 取得进程的程序文件路径
        /// </summary>
        /// <param name="pro">进程名</param>
        /// <returns>进程未开启时返回空串</returns>
        private string GetProcessFile(string pro)
        {
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                if (p.ProcessName == pro)
                {
                    // The first process whose name matches exactly (case-sensitive) supplies the
                    // path.
                    return p.MainModule.FileName;


                }
            }
            return "";
        }
        /// <summary>
        /// 异步完成调用
        /// </summary>
        /// <param name="res"></param>
        private void DowncompleteXML(IAsyncResult res)
        {
            DownloadDelegate down = (DownloadDelegate)res.AsyncState;
            // EndInvoke returns downfile's result; "" means the url was empty or the download
            // failed.
            string filename = down.EndInvoke(res);
            if (filename == "")
            {
                return;
            }
            string vms;
            vms = GetProcessFile("VirtualMeachineService");
            vms = vms.Substring(0, vms.IndexOf("VirtualMeachineService.exe"));

            if (!System.IO.File.Exists(vms + "\\update\\" + filename))
            {
                return;
            }

            XmlDocument conf = new XmlDocument();
            try
            {
                // The descriptor's root element is expected to hold version, updatefile and
                // runningfile children. A missing child gives a null node whose InnerText throws,
                // and the catch below logs it.
                conf.Load(vms + "\\update\\" + filename);
                System.Xml.XmlNode node = conf.DocumentElement;
                System.Xml.XmlNode versionNode = node.SelectSingleNode("version");

                string version;
                if (versionNode.InnerText != "" && versionNode.InnerText != null)
                {
                    //检查自动升级版本是否变化
                    if (System.IO.File.Exists(vms + "\\config\\version.txt"))
                    {
                        version = System.IO.File.ReadAllText(vms + "\\config\\version.txt");
                        // An identical version means nothing new is available, so no further
                        // downloads start. Otherwise the new version is written, so the next
                        // request carries it and a repeat of the same descriptor stops here.
                        if (versionNode.InnerText == version)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // File.Create returns an open stream, so it is closed to release the file
                        // before WriteAllText opens it.
                        System.IO.File.Create(vms + "\\config\\version.txt").Close();
                    }
                    //将区域版本写入
                    System.IO.File.WriteAllText(vms + "\\config\\version.txt", versionNode.InnerText);

                }
                else
                {
                    return;
                }



                //窗口程序
                System.Xml.XmlNode updateNode = node.SelectSingleNode("updatefile");
                // Each non-empty entry starts its own download, so the two files are fetched
                // concurrently.
                if (updateNode.InnerText != "" && updateNode.InnerText != null)
                {
                    DownloadDelegate downUpdate = new DownloadDelegate(downfile);
                    //开启线程下载文件
                    downUpdate.BeginInvoke(updateNode.InnerText, vms, new AsyncCallback(DowncompleteUpdate), downUpdate);
                }
                //执行程序
                System.Xml.XmlNode runNode = node.SelectSingleNode("runningfile ");
                if (runNode.InnerText != "" && runNode.InnerText != null)
                {
                    DownloadDelegate downRun = new DownloadDelegate(downfile);
                    //开启线程下载文件
                    downRun.BeginInvoke(runNode.InnerText, vms, new AsyncCallback(DowncompleteRunfile), downRun);
                }

            }
            catch (Exception e)
            {
                LogClass.WriteLog("VMService.cs", 273,e.Message);
            }

        }
        /// <summary>
        /// 异步调用
        /// </summary>
        /// <param name="res"></param>
        private void DowncompleteUpdate(IAsyncResult res)
        {
            DownloadDelegate down = (DownloadDelegate)res.AsyncState;
            // EndInvoke only completes the call; the update file stays in the update folder
            // without being run.
            down.EndInvoke(res);
        }
        /// <summary>
        /// 异步调用
        /// </summary>
        /// <param name="res"></param>
        private void DowncompleteRunfile(IAsyncResult res)
        {
            DownloadDelegate down = (DownloadDelegate)res.AsyncState;
            string filename = down.EndInvoke(res);

            string vms;
            vms = GetProcessFile("VirtualMeachineService");

            try
            {
                if (vms.IndexOf("VirtualMeachineService.exe") >= 0)
                {
                    vms = vms.Substring(0, vms.IndexOf("VirtualMeachineService.exe"));
                }
                // If the download failed, filename is "" and the path names the folder itself, so
                // File.Exists is false and nothing starts.
                if (System.IO.File.Exists(vms + "\\update\\" + filename))
                {
                    try
                    {
                        // The downloaded file is started under the service's account, which the
                        // installer sets to LocalSystem.
                        System.Diagnostics.Process.Start(vms + "\\update\\" + filename);
                    }
                    catch (Exception ex)
                    {
                        LogClass.WriteLog("VMService.cs", 438, ex.Message);
                    }
                }
            }
            catch (Exception e)
            {
                LogClass.WriteLog("VMService.cs", 309, e.Message);
            }

        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">下载文件的Url</param>
        /// <param name="fileSavePath">下载的文件保存的路径</param>
        /// <returns>返回下载文件的名称</returns>
        private string downfile(string url, string fileSavePath)
        {
            // A null or empty url returns "" without any network access.
            if (url != "" && url != null)
            {
                //取得下载文件的名称
                int nameEnd = url.LastIndexOf("?") > url.LastIndexOf("/") ? url.LastIndexOf("?") : url.Length;
                // The name is taken between the last '/' and a later '?', or the end of the
                // string. For example, "…/tool.exe?v=3" gives "tool.exe", and "…/tool.exe" gives
                // the same.
                string fileName = url.Substring(url.LastIndexOf("/") + 1, nameEnd - url.LastIndexOf("/") - 1);

                WebClient client = new WebClient();

                long fileLength;
                WebRequest webRequest = null;
                WebResponse webResponse = null; 
                try
                {
                    webRequest = WebRequest.Create(url);
                    webResponse = webRequest.GetResponse();
                    fileLength = webResponse.ContentLength;
                    webResponse.Close();

                    // ContentLength is -1 when the server sends no length; throwing here routes to
                    // the catch, which returns "".
                    if (fileLength < 0)
                    {
                        throw new Exception("无法下载");
                    }

                    client.DownloadData(url);
                    System.IO.Stream file = client.OpenRead(url);

                    //读取文件到二进制数组里面
                    byte[] buf = new byte[fileLength];
                    int total = buf.Length;
                    int len = 0;
                    // The buffer is filled at offset len with the space still left. For a length
                    // of 1000, reads of 600 and then 400 leave total at 0, and the next Read
                    // returns 0, which ends the loop.
                    while (fileLength > 0)
                    {
                        int count = file.Read(buf, len, total);
                        if (count == 0)
                        {
                            break;
                        }
                        len += count;
                        total -= count;

                    }


                    string path = fileSavePath + "update";

                    //文件不存在，创建文件夹
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    //存放路径
                    FileStream fs = new FileStream(path + "\\" + fileName, FileMode.Create, FileAccess.Write);
                    // FileMode.Create overwrites any earlier file of the same name; only the len
                    // bytes actually read are written.
                    fs.Write(buf, 0, len);

                    //关闭资源
                    file.Close();
                    fs.Close();

                }
                catch (Exception ex)
                {
                    LogClass.WriteLog("VMService.cs", 363, ex.Message);
                    // Callers treat "" as meaning no file was downloaded.
                    return "";
                }
                finally
                {
                    // This closes the response when a later step throws after GetResponse has
                    // succeeded.
                    if (webResponse != null)
                        webResponse.Close();
                }
                return fileName;

            }
            return "";
            
        }

	}
}
