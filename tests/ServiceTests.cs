/*
 * Gives the other test classes shared access to the running install: a proxy for the web service,
 * paths under the run folder, direct SQL on the service's database file, the settings file and a
 * row lookup on returned data sets. Its own tests cover admin login and logging, admin users, and
 * the settings and path getters and setters. Those values are saved first and written back in
 * finally blocks, so the shared install is left as it was.
 */
using System;
using System.Data;
using System.Linq;
using WebReference;
using Xunit;

// The tests share one running install (one SystemConfig.xml, one database): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualMachine.Tests
{
	/// <summary>
	/// The running web service (./start), called through the generated WebReference proxy.
	/// </summary>
	public class ServiceTests
	{
		/// <summary>
		/// Takes the tick count with its first eight characters cut off. It is fixed for the whole
		/// run, so tests keep their names apart with their own prefixes such as "op", "my" or
		/// "dlg".
		/// </summary>
		internal static readonly string Unique = DateTime.Now.Ticks.ToString().Substring(8);

		internal static VirtualMachineService Service()
		{
			VirtualMachineService service = new VirtualMachineService();
			// Reads the port from VM_PORT, defaulting to 8080, as Browser does.
			service.Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VM_PORT") ?? "8080") + "/VM.WebService/VirtualMachineService.asmx";
			return service;
		}

		/// <summary>The install folder that ./start laid out.</summary>
		internal static string Run(string path)
		{
			// VM_RUN takes precedence. Otherwise the run folder three levels above the test
			// binaries is used, and GetFullPath resolves the ".." parts.
			string run = Environment.GetEnvironmentVariable("VM_RUN") ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../run");
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(run, path));
		}

		/// <summary>Runs SQL on the web service's database file, as the data a site job starts from.</summary>
		internal static object Sql(string sql, params object[] values)
		{
			// Opens the service's database file with SQLite on each call and disposes it
			// afterwards. Each value is bound in order to the next ? in the SQL, and ExecuteScalar
			// returns the first column of the first row.
			using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Run("VM.WebService/dbfile/VirtualMeachine.mdb")))
			{
				connection.Open();
				Mono.Data.Sqlite.SqliteCommand command = connection.CreateCommand();
				command.CommandText = sql;
				foreach (object value in values)
					command.Parameters.Add(new Mono.Data.Sqlite.SqliteParameter { Value = value });
				return command.ExecuteScalar();
			}
		}

		/// <summary>The web service's settings file, as the service reads it.</summary>
		internal static XMLControlClass.XMLControl Config()
		{
			return new XMLControlClass.XMLControl(Run("VM.WebService/Config/SystemConfig.xml"));
		}

		internal static bool HasRow(DataSet ds, string column, string value)
		{
			// Compares the column's text in the first table only.
			return ds.Tables[0].Rows.Cast<DataRow>().Any(r => r[column].ToString() == value);
		}

		[Fact]
		public void AdminLoginChecksPasswordAndLogs()
		{
			VirtualMachineService service = Service();
			string uid = "";
			Assert.True(service.Login("admin", "admin", ref uid));
			Assert.Equal("1", uid);

			Assert.False(service.Login("admin", "wrong", ref uid));
			// A failed login sets uid to "0" and writes a log entry containing the failure text.
			Assert.Equal("0", uid);
			DataSet log = service.GetLog();
			Assert.Contains(log.Tables[0].Rows.Cast<DataRow>(), r => r["LEvent"].ToString().Contains("登录失败"));
		}

		[Fact]
		public void AdminUsersAreCreatedChangedAndDeleted()
		{
			VirtualMachineService service = Service();
			string name = "op" + Unique;
			Assert.True(service.CreateUser(name, name, "pw1", "123", "a@b.c", "addr", DateTime.Now.ToString(), "127.0.0.1", "", "1"));
			Assert.False(service.CreateUser(name, name, "pw1", "", "", "", DateTime.Now.ToString(), "", "", "1"));
			DataSet users = service.GetUsers();
			Assert.True(HasRow(users, "MName", name));
			// The new user's MID is the uid its login must return.
			string mid = users.Tables[0].Rows.Cast<DataRow>().First(r => r["MName"].ToString() == name)["MID"].ToString();

			string uid = "";
			Assert.True(service.Login(name, "pw1", ref uid));
			Assert.Equal(mid, uid);
			Assert.True(service.ChangeUserInfo(mid, name, name, "pw2", "456", "x@y.z", "addr2", "remark", "1"));
			Assert.False(service.Login(name, "pw1", ref uid));
			Assert.True(service.Login(name, "pw2", ref uid));
			// ChangePassword takes the new password first and the old one second. With a wrong old
			// password it fails, and pw2 stays valid.
			Assert.False(service.ChangePassword("pw3", "pw1", mid));
			Assert.True(service.Login(name, "pw2", ref uid));
			Assert.True(service.ChangePassword("pw3", "pw2", mid));
			Assert.True(service.Login(name, "pw3", ref uid));

			Assert.True(service.DeleteUser(mid, "1"));
			Assert.False(HasRow(service.GetUsers(), "MName", name));
			// Deleting the same MID a second time fails.
			Assert.False(service.DeleteUser(mid, "1"));
		}

		[Fact]
		public void SettingsAreSavedAndReadBack()
		{
			VirtualMachineService service = Service();
			string planTime = service.GetPlanTime(), state = service.GetPlanTimeState(), days = service.GetLogDeleteDay();
			string[] index = service.GetIndex(), scripts = service.GetScripts();
			try
			{
				Assert.True(service.SetPlanTime("04:30"));
				Assert.Equal("04:30", service.GetPlanTime());
				Assert.True(service.SetPlanTimeState("Run"));
				Assert.Equal("Run", service.GetPlanTimeState());
				Assert.True(service.SetLogDeleteDay("7"));
				Assert.Equal("7", service.GetLogDeleteDay());

				// Appends ",home.htm" to each stored entry, so "x" becomes "x,home.htm".
				string[] newIndex = index.Select(i => i + ",home.htm").ToArray();
				Assert.True(service.SetIndex(newIndex));
				Assert.Equal(newIndex, service.GetIndex());
				Assert.True(service.SetScripts(new[] { "0", "1", "2", "3", "4", "5" }));
				Assert.Equal(new[] { "0", "1", "2", "3", "4", "5" }, service.GetScripts());
				// Six default script entries are expected, the same count as set above.
				Assert.Equal(6, service.GetDefaultScripts().Length);
			}
			finally
			{
				service.SetPlanTime(planTime);
				service.SetPlanTimeState(state);
				service.SetLogDeleteDay(days);
				service.SetIndex(index);
				service.SetScripts(scripts);
			}
		}

		[Fact]
		public void PathsAreSavedAndReadBack()
		{
			VirtualMachineService service = Service();
			string web = service.GetWebFilePath(), db = service.GetDBFilePath(), ftp = service.GetFtpFilePath();
			try
			{
				Assert.True(service.SetWebFilePath("/srv/www" + Unique));
				Assert.Equal("/srv/www" + Unique, service.GetWebFilePath());
				Assert.True(service.SetDBFilePath("/srv/db" + Unique));
				Assert.Equal("/srv/db" + Unique, service.GetDBFilePath());
				Assert.True(service.setFtpFilePath("/srv/ftp" + Unique));
				Assert.Equal("/srv/ftp" + Unique, service.GetFtpFilePath());
			}
			finally
			{
				service.SetWebFilePath(web);
				service.SetDBFilePath(db);
				service.setFtpFilePath(ftp);
			}
		}
	}
}
