using System;
using System.Data;
using System.IO;
using System.Threading;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// Jobs that the web service hands to RemotingService in the running Windows service.
	/// </summary>
	public class WindowsServiceTests
	{
		[Fact]
		public void BackupsAreWrittenByTheRemotingService()
		{
			VirtualMachineService service = ServiceTests.Service();
			string db = Path.Combine(Path.GetTempPath(), "dbbackup" + ServiceTests.Unique + ".xml");
			string sites = Path.Combine(Path.GetTempPath(), "sitebackup" + ServiceTests.Unique + ".xml");

			Assert.True(service.DBBackup(db, "1"));
			Assert.True(service.BackUp(sites, "false", "1"));

			DataSet read = new DataSet();
			read.ReadXml(db);
			read = new DataSet();
			read.ReadXml(sites);
			Assert.False(service.DBBackup("/no/such/folder/db.xml", "1"));
		}

		/// <summary>
		/// At the plan time the service deletes logs older than LogData days and uploads log\bug.txt
		/// to the bug-report FTP server; it also downloads the update XML into update\, and with a
		/// new version the update file that it names.
		/// </summary>
		[Fact]
		public void PlanTaskRunsAtItsTime()
		{
			VirtualMachineService service = ServiceTests.Service();
			string uploaded = ServiceTests.Run("ftp-bug/bug.txt");
			File.Delete(uploaded);
			string update = ServiceTests.Run("update/update.xml");
			File.Delete(update);
			// a new version whose update file has a plain address (no query string)
			string manifest = File.ReadAllText(ServiceTests.Run("update-server/update.xml")), tool = "tool" + ServiceTests.Unique + ".txt";
			File.WriteAllText(ServiceTests.Run("update-server/" + tool), "update " + ServiceTests.Unique);
			File.WriteAllText(ServiceTests.Run("update-server/update.xml"), manifest.Replace("<version>1.0</version>", "<version>" + ServiceTests.Unique + "</version>")
				.Replace("<updatefile></updatefile>", "<updatefile>http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VM_PORT") ?? "8080") + "/update-server/" + tool + "</updatefile>"));
			File.AppendAllText(ServiceTests.Run("log/bug.txt"), "plan task test " + ServiceTests.Unique + Environment.NewLine);
			ServiceTests.Sql("insert into LogTabe (LKind, MID, LTime, LEvent) values ('系统日志', 1, '2000-01-01 00:00:00', ?)", "old " + ServiceTests.Unique);
			Func<bool> oldLogKept = () => ServiceTests.HasRow(service.GetLog(), "LEvent", "old " + ServiceTests.Unique);
			Assert.True(oldLogKept());

			string time = service.GetPlanTime(), state = service.GetPlanTimeState();
			try
			{
				Assert.True(service.SetPlanTime(DateTime.Now.AddMinutes(1).ToString("HH:mm")));
				Assert.True(service.SetPlanTimeState("Run"));
				DateTime end = DateTime.Now.AddMinutes(2.5);
				while (DateTime.Now < end && (oldLogKept() || !File.Exists(uploaded) || !File.Exists(update) || !File.Exists(ServiceTests.Run("update/" + tool))))
					Thread.Sleep(2000);
				Assert.False(oldLogKept());
				Assert.Contains("plan task test " + ServiceTests.Unique, File.ReadAllText(uploaded));
				Assert.Contains("<version>", File.ReadAllText(update));
				Assert.Equal("update " + ServiceTests.Unique, File.ReadAllText(ServiceTests.Run("update/" + tool)));
			}
			finally
			{
				File.WriteAllText(ServiceTests.Run("update-server/update.xml"), manifest);
				File.WriteAllText(ServiceTests.Run("config/version.txt"), "1.0");
				service.SetPlanTime(time);
				service.SetPlanTimeState(state);
			}
		}
	}
}
