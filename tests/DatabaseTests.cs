/*
 * Exercises the web service's database jobs end to end and checks each effect outside the service.
 * MySQL grants and databases are checked through the mariadb client, MSSQL logins and attachments
 * through the sqlservr.dat state file and the ServU user list, and folders on disk directly.
 * Create makes a database through the service and returns its DBID, which later calls need. Row
 * reads the service's own listing, and a null from Row or Grants means the item is gone. The
 * password tests try a wrong value first, then set the known one again.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// Database jobs: MySQL on the MariaDB that ./start runs, MSSQL on the SQL Server stand-in.
	/// </summary>
	public class DatabaseTests
	{
		/// <summary>
		/// The root and sa passwords the saved configuration is expected to hold; the password
		/// tests check that they survive a refused change.
		/// </summary>
		const string RootPassword = "root-Secret1", SaPassword = "sa-Secret1";

		/// <summary>Runs the mariadb client; its output, or null when it fails.</summary>
		static string Maria(string user, string password, string sql)
		{
			// --no-defaults skips option files and -N drops the column-name header, so the output
			// is just values. The password follows -p with no space, as the client requires.
			ProcessStartInfo start = new ProcessStartInfo("mariadb", "--no-defaults -h 127.0.0.1 -N -u " + user + " -p" + password + " -e \"" + sql + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				// A non-zero exit, such as an unknown user or a refused login, gives null. The
				// tests use this to tell a failure apart from an empty result.
				return process.ExitCode == 0 ? output : null;
			}
		}

		internal static string Grants(string name)
		{
			return Maria("root", RootPassword, "show grants for '" + name + "'@'%'");
		}

		internal static DataRow Row(VirtualMachineService service, string name)
		{
			// Returns the first row of the service's database table whose DBName matches, or null
			// when none does.
			return service.GetDataBase().Tables[0].Rows.Cast<DataRow>().FirstOrDefault(r => r["DBName"].ToString() == name);
		}

		static string Create(VirtualMachineService service, string name, string type, ref string error)
		{
			Assert.True(service.CreateDateBase("1", name, "pw1", type, "10", DateTime.Now.ToShortDateString(), DateTime.Now.AddYears(1).ToShortDateString(), "", "", ref error), error);
			return Row(service, name)["DBID"].ToString();
		}

		[Fact]
		public void MySqlDatabaseIsCreatedStartedStoppedChangedAndDeleted()
		{
			VirtualMachineService service = ServiceTests.Service();
			Assert.True(service.TestMySQL());
			string name = "my" + ServiceTests.Unique, error = "";
			string id = Create(service, name, "MYSQL", ref error);
			Assert.True(Directory.Exists(ServiceTests.Run("mysql/data/" + name)));
			Assert.Contains(name, Maria("root", RootPassword, "show databases"));
			// Before a start, the user holds only USAGE, which allows a login but no access to the
			// data.
			Assert.Contains("USAGE", Grants(name));
			// A second database with a name already in use is refused. A 251-character final
			// argument is also refused, and no row is left behind.
			Assert.False(service.CreateDateBase("1", name, "pw1", "MYSQL", "10", "", "", "", "", ref error));
			Assert.False(service.CreateDateBase("1", name + "x", "pw1", "MYSQL", "10", "", "", "", new string('r', 251), ref error));
			Assert.Null(Row(service, name + "x"));

			Assert.True(service.StartDBUser(id, name, "MYSQL", "1"));
			Assert.Contains("GRANT SELECT, INSERT, UPDATE, DELETE ON `" + name + "`.*", Grants(name));
			Assert.NotNull(Maria(name, "pw1", "select count(*) from information_schema.tables where table_schema='" + name + "'"));
			Assert.Equal("1", Row(service, name)["DBState"].ToString());
			// Stopping takes the data grants away and sets DBState to "0". StartMyDBByName then
			// brings the grants back using the name alone.
			Assert.True(service.StopDBUSer(name, "MYSQL", "1"));
			Assert.DoesNotContain("SELECT", Grants(name));
			Assert.Equal("0", Row(service, name)["DBState"].ToString());
			Assert.True(service.StartMyDBByName(name, "1"));
			Assert.Contains("SELECT", Grants(name));

			// MariaDB's mysql.user is a view: the code's UPDATE of the password fails and the old
			// password stays, while state and size are changed.
			Assert.True(service.ChangeDBInfo(id, name, "pw2", DateTime.Now.AddYears(2).ToShortDateString(), "20", Row(service, name)["DBFilePath"].ToString(), "", "0", "1", ref error));
			DataRow row = Row(service, name);
			Assert.Equal("pw1", row["DBPassword"].ToString());
			Assert.Equal("20", row["DBSize"].ToString());
			Assert.Equal("0", row["DBState"].ToString());
			// After the change the database is stopped, so its data grants are gone as well.
			Assert.DoesNotContain("SELECT", Grants(name));

			Assert.True(service.DeleteDBUSer(id, name, "MYSQL", "1"));
			// Once the user is deleted, show grants fails, so Grants returns null.
			Assert.Null(Grants(name));
			Assert.DoesNotContain(name, Maria("root", RootPassword, "show databases"));
			Assert.False(Directory.Exists(ServiceTests.Run("mysql/data/" + name)));
			Assert.Null(Row(service, name));

			id = Create(service, name, "MYSQL", ref error);
			// RDeleteDB is checked on a freshly made copy and must remove the user and the row.
			Assert.True(service.RDeleteDB(id, name, "MYSQL", "1"));
			Assert.Null(Grants(name));
			Assert.Null(Row(service, name));
		}

		[Fact]
		public void RootPasswordIsTestedAndSaved()
		{
			VirtualMachineService service = ServiceTests.Service();
			Assert.False(service.SetRootPasword("wrong", "1"));
			// A refused password must leave the saved root password unchanged.
			Assert.Equal(RootPassword, ServiceTests.Config().GetRootPassword());
			Assert.True(service.SetRootPasword(RootPassword, "1"));
			Assert.Equal(RootPassword, ServiceTests.Config().GetRootPassword());
			// the service tells only that a password is set
			Assert.Equal("******", service.GetRootPassword());
		}

		static string SqlServerState()
		{
			return File.ReadAllText(ServiceTests.Run("sqlservr-data/sqlservr.dat"));
		}

		[Fact]
		public void MsSqlDatabaseIsCreatedStartedStoppedChangedAndDeleted()
		{
			VirtualMachineService service = ServiceTests.Service();
			Assert.True(service.TestMsSQL());
			string name = "ms" + ServiceTests.Unique, error = "";
			string id = Create(service, name, "MSSQL", ref error);
			string dir = ServiceTests.Run("mssqldata/" + name);
			Assert.True(Directory.Exists(dir));
			Assert.True(new VirtualMachine.ServUControlClass.ServUControl(ServiceTests.Run("ServU")).IsExist("sq_" + name));
			Assert.Contains("L\t" + name + "\tpw1", SqlServerState());
			Assert.False(service.CreateDateBase("1", name, "pw1", "MSSQL", "10", "", "", "", "", ref error));

			// The data files are the customer's upload (FTP user sq_NAME); without them no attach.
			Assert.False(service.StartDBUser(id, name, "MSSQL", "1"));
			File.WriteAllText(Path.Combine(dir, name + ".mdf"), "");
			File.WriteAllText(Path.Combine(dir, name + ".LDF"), "");
			Assert.True(service.StartDBUser(id, name, "MSSQL", "1"));
			// Starting adds a D line and a U line for the database to the state file. Stopping
			// removes only the U line.
			Assert.Contains("D\t" + name, SqlServerState());
			Assert.Contains("U\t" + name + "\t" + name, SqlServerState());
			Assert.True(service.StopDBUSer(name, "MSSQL", "1"));
			Assert.DoesNotContain("U\t" + name + "\t" + name, SqlServerState());

			Assert.True(service.ChangeDBInfo(id, name, "pw2", DateTime.Now.AddYears(2).ToShortDateString(), "30", Row(service, name)["DBFilePath"].ToString(), "", "1", "1", ref error));
			Assert.Contains("L\t" + name + "\tpw2", SqlServerState());
			Assert.Contains("U\t" + name + "\t" + name, SqlServerState());
			// The size "30" becomes the ServU disk quota in bytes: 30 × 1024 × 1024 = 31457280.
			Assert.Contains("DiskQuota=1|31457280|", File.ReadAllText(ServiceTests.Run("ServU/ServUDaemon.ini")));
			Assert.Equal("pw2", Row(service, name)["DBPassword"].ToString());

			Assert.True(service.DeleteDBUSer(id, name, "MSSQL", "1"));
			// Deletion removes every tab-prefixed line with the name, the data folder, the sq_ FTP
			// user and the row.
			Assert.DoesNotContain("\t" + name, SqlServerState());
			Assert.False(Directory.Exists(dir));
			Assert.False(new VirtualMachine.ServUControlClass.ServUControl(ServiceTests.Run("ServU")).IsExist("sq_" + name));
			Assert.Null(Row(service, name));

			id = Create(service, name, "MSSQL", ref error);
			Assert.True(service.RDeleteDB(id, name, "MSSQL", "1"));
			Assert.DoesNotContain("L\t" + name, SqlServerState());
			Assert.Null(Row(service, name));
		}

		[Fact]
		public void SaPasswordIsTestedAndSaved()
		{
			VirtualMachineService service = ServiceTests.Service();
			Assert.False(service.SetSaPassword("wrong", "1"));
			Assert.Equal(SaPassword, ServiceTests.Config().GetSaPassword());
			Assert.True(service.SetSaPassword(SaPassword, "1"));
			Assert.Equal(SaPassword, ServiceTests.Config().GetSaPassword());
			// the service tells only that a password is set
			Assert.Equal("******", service.GetSaPassword());
		}
	}
}
