/*
 * Runs the ./installer script through bash, reading only its standard output, and checks what
 * install and uninstall (/u) leave behind. The install test first sets up conditions that each
 * install step must undo: ASP.NET v2.0 turned off in the metabase, a desktop link present and the
 * service database moved aside. The uninstall test first creates the sites, app pool and users
 * that uninstall must remove.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using VirtualMachine.IIsControlClass;
using VirtualMachine.UserClass;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// The installer classes (StupClass.dll) run by ./installer: Mono's installutil under Xvfb.
	/// </summary>
	public class InstallerTests
	{
		static string Installer(string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../installer") + " " + arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		static string Metabase()
		{
			return File.ReadAllText(ServiceTests.Run("metabase.xml"));
		}

		/// <summary>
		/// Install checks .NET and IIS, turns on ASP.NET v2.0 in IIS, answers its own ACL warning,
		/// removes the desktop link and copies the default database when the site has none.
		/// </summary>
		[Fact]
		public void InstallRunsItsSteps()
		{
			// a metabase made before (on a fresh install there is none yet) gets ASP.NET v2.0 turned off again
			if (File.Exists(ServiceTests.Run("metabase.xml")))
				File.WriteAllText(ServiceTests.Run("metabase.xml"), Metabase().Replace("<string>1,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727", "<string>0,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727"));
			string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "虚拟主机管理系统 Web.lnk");
			Directory.CreateDirectory(Path.GetDirectoryName(link));
			// The link is created so that its removal by install can be checked afterwards.
			File.WriteAllText(link, "");

			string db = ServiceTests.Run("VM.WebService/dbfile/VirtualMeachine.mdb"), kept = db + ".kept";
			// Moving the database away leaves the site with none, so install must copy
			// configbackup's file in. The finally block puts the original back even when an assert
			// fails.
			File.Move(db, kept);
			try
			{
				Assert.Contains("Install of VirtualMachine.StupClass.VirtualMachineInstaller done.", Installer(""));
				Assert.Equal(File.ReadAllBytes(ServiceTests.Run("configbackup/VirtualMeachine.mdb")), File.ReadAllBytes(db));
			}
			finally
			{
				File.Delete(db);
				File.Move(kept, db);
			}
			Assert.Contains("<string>1,C:\\WINDOWS\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_isapi.dll", Metabase());
			Assert.False(File.Exists(link));
			Assert.True(File.Exists(ServiceTests.Run("inetinfo.pid")));
		}

		[Fact]
		public void UninstallRemovesSitesUsersAndAppPool()
		{
			// Sets VM_METABASE and VM_ACCOUNTS_DIR to the run folder's metabase and accounts
			// before the IIS and user classes are constructed in this process.
			Environment.SetEnvironmentVariable("VM_METABASE", ServiceTests.Run("metabase.xml"));
			Environment.SetEnvironmentVariable("VM_ACCOUNTS_DIR", ServiceTests.Run("accounts"));
			IISSiteControl sites = new IISSiteControl();
			string id = "";
			foreach (string site in new[] { "VMWebService", "VMWebClient" })
				Assert.True(sites.CreateSite(site, "pw", 80, 100, new List<string> { "127.0.0.1" }, new List<string> { site + ".test" }, ServiceTests.Run("wwwroot"), "index.htm", "vmAppPool", new StringBuilder(), ref id));
			Assert.True(new IISControl().CreateAppPool("vmAppPool"));
			UserManager users = new UserManager();
			Assert.True(users.CreateUser("vmhost", "pw", "web service"));
			Assert.True(users.CreateUser("fwhost", "pw", "web client"));

			Installer("/u");
			Assert.False(sites.IsExistsSite("VMWebService"));
			Assert.False(sites.IsExistsSite("VMWebClient"));
			Assert.False(IISManager.IsExistsAppPool("vmAppPool"));
			Assert.False(users.IsExistUser("vmhost"));
			Assert.False(users.IsExistUser("fwhost"));
		}
	}
}
