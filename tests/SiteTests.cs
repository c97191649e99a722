/*
 * Drives site, app-pool, backup and server-state jobs through the web service proxy and the
 * remoting service, then checks their effect on each store: metabase.xml, ServUDaemon.ini, the
 * accounts text file, folders under the run directory and the database rows read back through
 * GetIISSite. MendedSite builds a known site by inserting its rows straight into the database and
 * letting IISSiteMend create it on the server, and most tests start from it. The helpers reread
 * their store from disk on every call, so each assertion sees the state left by the service call
 * just before it. IPIsSetOnAllSites puts the IP back and deletes its site in a finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using VirtualMachine.ServUControlClass;
using RemoteService = VirtualMachine.WebServersClass.RemoteService;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// Site jobs through the web service, the remoting service, the IIS stand-in (run/metabase.xml),
	/// Serv-U (run/ServU/ServUDaemon.ini) and the local accounts (run/accounts/accounts.txt).
	/// CreateIISSite stops at the directory ACL on Mono, so a site is made here as the data store
	/// holds it and IISSiteMend creates it on the server.
	/// </summary>
	public class SiteTests
	{
		/// <summary>
		/// Raised by each MendedSite call so that names made in one run differ; if Unique were
		/// "abc", the third call would give "sabc3".
		/// </summary>
		static int count;

		/// <summary>
		/// Loads metabase.xml afresh and returns the W3SVC child key whose ServerComment string
		/// equals the name, or null once no such site exists, which the delete checks rely on.
		/// </summary>
		static XmlNode Site(string name)
		{
			XmlDocument metabase = new XmlDocument();
			metabase.Load(ServiceTests.Run("metabase.xml"));
			return metabase.SelectSingleNode("/key/key[@n='W3SVC']/key[p[@n='ServerComment']/string='" + name + "']");
		}

		/// <summary>
		/// Joins the inner text of every value under the named property with ';', so two bindings
		/// read as "a;b" and a missing property reads as the empty string.
		/// </summary>
		static string Prop(XmlNode key, string property)
		{
			return string.Join(";", key.SelectNodes("p[@n='" + property + "']/*").Cast<XmlNode>().Select(n => n.InnerText));
		}

		/// <summary>
		/// Whole ServUDaemon.ini as text, reread on each call; tests search it by substring.
		/// </summary>
		static string Ini()
		{
			return File.ReadAllText(ServiceTests.Run("ServU/ServUDaemon.ini"));
		}

		/// <summary>
		/// Whole accounts file; the assertions match user lines as "U", name, password and group
		/// lines as "G", group, members, separated by tabs.
		/// </summary>
		static string Accounts()
		{
			return File.ReadAllText(ServiceTests.Run("accounts/accounts.txt"));
		}

		/// <summary>
		/// Fetches every site from the service, deletes each row whose SName differs and accepts
		/// the changes, leaving the named site alone, or no rows after it is deleted.
		/// </summary>
		static DataSet Row(VirtualMachineService service, string name)
		{
			DataSet sites = service.GetIISSite();
			// Iterates over a copy so that deleting rows cannot disturb the enumeration.
			foreach (DataRow row in sites.Tables[0].Rows.Cast<DataRow>().ToArray())
				if (row["SName"].ToString() != name)
					row.Delete();
			// Without this the deleted rows would stay in Rows in the Deleted state, and reading
			// their columns would throw.
			sites.AcceptChanges();
			return sites;
		}

		/// <summary>A site as the data store holds it, made on the server by IISSiteMend.</summary>
		internal static string MendedSite(VirtualMachineService service, out string sid)
		{
			string name = "s" + ServiceTests.Unique + (++count);
			string dir = ServiceTests.Run("wwwroot/" + name);
			// Reuses the vmAppPoolTest row if present; otherwise the pool is first added to the
			// server's list through SetAppPool, then inserted into the table, and the new row id
			// becomes the pool.
			object pool = ServiceTests.Sql("select AppPoolID from AppPoolTable where PName = 'vmAppPoolTest'");
			if (pool == null)
			{
				Assert.True(service.SetAppPool(service.GetAppPool().Concat(new[] { "vmAppPoolTest" }).ToArray()));
				pool = ServiceTests.Sql("insert into AppPoolTable (PName, PCount, Remark) values ('vmAppPoolTest', 0, ''); select last_insert_rowid()");
			}
			// Counts the new site against its pool so PCount stays in step with the site row
			// inserted next.
			ServiceTests.Sql("update AppPoolTable set PCount = PCount + 1 where AppPoolID = ?", pool);
			// Inserts the site with SiteID 0 and SState 1; the domain uses the comma form
			// ip,port,host, which later checks expect as the binding ip:port:host, and
			// last_insert_rowid gives the row id returned as sid.
			sid = ServiceTests.Sql("insert into IISSiteTable (MID, SiteID, SName, SPassword, SSize, SConnects, SDomain, CreateDate, StopDate, Script, BAnonymous, SState, SFilePath, Remark, SIndex, AppPoolID) "
				+ "values (1, 0, ?, 'pw', 10, 100, ?, '2026-01-01 00:00:00', '2099-01-01 00:00:00', 'asp,php', 1, 1, ?, '', 'index.htm', ?); select last_insert_rowid()",
				name, "127.0.0.1,80,www." + name + ".test", dir, pool).ToString();
			// The folder named in SFilePath must exist before the mend runs.
			Directory.CreateDirectory(dir);
			// Adds the FTP user with the same name, password and folder, so the delete test can
			// check that it goes away.
			Assert.True(new ServUControl(ServiceTests.Run("ServU")).CreateUser(name, "pw", dir, 10));

			// Mends with the first and last flags set, passing a DataSet that holds only this
			// site; afterwards the metabase key and the local user with password pw must exist.
			Assert.True(service.IISSiteMend(Row(service, name), true, false, false, true));
			Assert.NotNull(Site(name));
			Assert.Contains("U\t" + name + "\tpw\t", Accounts());
			// The mend writes the new metabase key name back as the row's SiteID in place of the 0
			// inserted above.
			Assert.Equal(Site(name).Attributes["n"].Value, Row(service, name).Tables[0].Rows[0]["SiteID"].ToString());
			return name;
		}

		[Fact]
		public void SiteIsStoppedStartedChangedAndDeleted()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid;
			string name = MendedSite(service, out sid);
			// The stored comma domain appears in the metabase as a colon binding.
			Assert.Equal("127.0.0.1:80:www." + name + ".test", Prop(Site(name), "ServerBindings"));
			// the remoting service, as the web service reaches it, finds a bound domain as a whole only
			Assert.True(RemoteService.IsDomainExist("127.0.0.1,80,www." + name + ".test"));
			Assert.False(RemoteService.IsDomainExist("127.0.0.1,80,www." + name));

			// Stopping gives metabase ServerState 4, an ini entry name|0|0 and SState 0; starting
			// gives 2, name|1|0 and 1.
			Assert.True(service.StopIISSite(name, "1"));
			Assert.Equal("4", Prop(Site(name), "ServerState"));
			Assert.Contains(name + "|0|0", Ini());
			Assert.Equal("0", Row(service, name).Tables[0].Rows[0]["SState"].ToString());
			Assert.True(service.StartIISSite(name, "1"));
			Assert.Equal("2", Prop(Site(name), "ServerState"));
			Assert.Contains(name + "|1|0", Ini());
			Assert.Equal("1", Row(service, name).Tables[0].Rows[0]["SState"].ToString());

			string error = "";
			// Sets password pw2, size 20, 50 connections, two bindings and two default documents;
			// error carries the service's message into the assertion text if it fails.
			Assert.True(service.ChangeIISSiteInfo(sid, name, "pw2", "20", "50", "127.0.0.1,80,www." + name + ".test;127.0.0.1,80,two." + name + ".test",
				"2099-01-01", "asp,php", "1", "0", "index.php,default.htm", "", "1", ref error), error);
			XmlNode site = Site(name);
			Assert.Equal("127.0.0.1:80:www." + name + ".test;127.0.0.1:80:two." + name + ".test", Prop(site, "ServerBindings"));
			Assert.True(RemoteService.IsDomainExist("127.0.0.1,80,two." + name + ".test"));
			Assert.Equal("50", Prop(site, "MaxConnections"));
			// The site reads as stopped after the change although it was started just before.
			Assert.Equal("4", Prop(site, "ServerState"));
			Assert.Equal("index.php,default.htm", Prop(site.SelectSingleNode("key[@n='Root']"), "DefaultDoc"));
			// Size 20 becomes a disk quota of 20 × 1024 × 1024 = 20971520 bytes.
			Assert.Contains("DiskQuota=1|20971520|", Ini());
			Assert.Contains(name + "|0|0", Ini());
			DataRow row = Row(service, name).Tables[0].Rows[0];
			Assert.Equal("pw2", row["SPassword"].ToString());
			Assert.Equal("20", row["SSize"].ToString());
			Assert.Contains("U\t" + name + "\tpw2\t", Accounts());
			// the password changes on the same account: it stays in the sites' group
			Assert.Matches("G\t" + service.GetGroupName() + "\t.*\t" + name + "(\t|\n)", Accounts());
			// The same sid with a name that has no site makes the change fail.
			Assert.False(service.ChangeIISSiteInfo(sid, "nosuchsite", "pw2", "20", "50", "", "2099-01-01", "", "1", "0", "", "", "1", ref error));

			// Deleting with "1" removes the metabase key, FTP user, local account, web folder and
			// database row.
			Assert.True(service.DeleteIISState(sid, name, "1"));
			Assert.Null(Site(name));
			Assert.False(new ServUControl(ServiceTests.Run("ServU")).IsExist(name));
			Assert.DoesNotContain("U\t" + name + "\t", Accounts());
			Assert.False(Directory.Exists(ServiceTests.Run("wwwroot/" + name)));
			Assert.Empty(Row(service, name).Tables[0].Rows);
		}

		[Fact]
		public void FailedSiteCreationGivesBackItsPoolCount()
		{
			VirtualMachineService service = ServiceTests.Service();
			// a site named as the sites' group: its local user cannot be made, the remoting service answers false
			string name = service.GetGroupName(), error = "";
			// total() gives 0.0 instead of null on an empty table, so the sums before and after
			// the failed creation can always be compared.
			object before = ServiceTests.Sql("select total(PCount) from AppPoolTable");
			Assert.False(service.CreateIISSite("1", name, "pw", "10", "100", "127.0.0.1,80,www." + name + ".test", "2026-01-01", "2099-01-01", "asp", "0", "1", "index.htm", "", ref error));
			Assert.Contains("创建用户失败", error);
			Assert.Equal(before, ServiceTests.Sql("select total(PCount) from AppPoolTable"));
		}

		[Fact]
		public void MendFlagsAndRestoreDelete()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid;
			string name = MendedSite(service, out sid);
			// Spoils the site's password in the accounts file; a mend with the first flag then
			// writes pw back from the row.
			File.WriteAllText(ServiceTests.Run("accounts/accounts.txt"), Accounts().Replace("U\t" + name + "\tpw\t", "U\t" + name + "\tlost\t"));
			Assert.True(service.IISSiteMend(Row(service, name), true, false, false, false));
			Assert.Contains("U\t" + name + "\tpw\t", Accounts());
			Assert.True(service.IISSiteMend(Row(service, name), false, false, true, false));
			// ResetDir sets the folder's ACL, which Mono cannot do: the service answers false.
			Assert.False(service.IISSiteMend(Row(service, name), false, true, false, false));

			// Unlike DeleteIISState, this takes the folder path and leaves the folder on disk
			// while removing the metabase site and the row.
			Assert.True(service.RDeleteIISState(sid, name, ServiceTests.Run("wwwroot/" + name)));
			Assert.Null(Site(name));
			Assert.True(Directory.Exists(ServiceTests.Run("wwwroot/" + name)));
			Assert.Empty(Row(service, name).Tables[0].Rows);
		}

		[Fact]
		public void IPIsSetOnAllSites()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid;
			string name = MendedSite(service, out sid);
			// Kept so the finally block can restore the IP and delete the site even when an
			// assertion fails.
			string ip = service.GetIP();
			try
			{
				// The new IP reaches each site's binding and the ip part of its stored SDomain.
				Assert.True(service.SetIP("10.9.8.7"));
				Assert.Equal("10.9.8.7", service.GetIP());
				Assert.Equal("10.9.8.7:80:www." + name + ".test", Prop(Site(name), "ServerBindings"));
				Assert.StartsWith("10.9.8.7,80,", Row(service, name).Tables[0].Rows[0]["SDomain"].ToString());
			}
			finally
			{
				service.SetIP(ip);
				service.DeleteIISState(sid, name, "1");
			}
		}

		[Fact]
		public void IISBackupAndAppPools()
		{
			VirtualMachineService service = ServiceTests.Service();
			Directory.CreateDirectory(ServiceTests.Run("databackup"));
			// Built with a backslash for the service; the checks below swap it for '/' to find the
			// same file on disk.
			string file = ServiceTests.Run("databackup") + "\\iis" + ServiceTests.Unique + ".IISBak";
			Assert.True(service.BackUp(file, "true", "1"));
			Assert.True(File.Exists(file.Replace('\\', '/')));
			// The backup also leaves metabase files named iis<Unique>.MD* under MetaBack.
			Assert.True(Directory.GetFiles(ServiceTests.Run("MetaBack"), "iis" + ServiceTests.Unique + ".MD*").Any());
			// Deletes by bare file name with "0", and the .IISBak is gone afterwards.
			service.DeleteBackupFile("0", "iis" + ServiceTests.Unique + ".IISBak", "1");
			Assert.False(File.Exists(file.Replace('\\', '/')));
			File.WriteAllText(ServiceTests.Run("databackup/db" + ServiceTests.Unique + ".xml"), "");
			Assert.True(RemoteService.DeleteBackup("db" + ServiceTests.Unique + ".xml"));
			Assert.False(File.Exists(ServiceTests.Run("databackup/db" + ServiceTests.Unique + ".xml")));

			// Saved so each pool change can be undone by setting the list back.
			string[] pools = service.GetAppPool();
			XmlDocument metabase = new XmlDocument();
			// SetAppPool takes the whole list: adding a name creates its AppPools key, and setting
			// the old list again removes it.
			Assert.True(service.SetAppPool(pools.Concat(new[] { "poolA" + ServiceTests.Unique }).ToArray()));
			metabase.Load(ServiceTests.Run("metabase.xml"));
			Assert.NotNull(metabase.SelectSingleNode("//key[@n='AppPools']/key[@n='poolA" + ServiceTests.Unique + "']"));
			Assert.True(service.SetAppPool(pools));
			metabase.Load(ServiceTests.Run("metabase.xml"));
			Assert.Null(metabase.SelectSingleNode("//key[@n='AppPools']/key[@n='poolA" + ServiceTests.Unique + "']"));

			Assert.True(service.SetAppPool(pools.Concat(new[] { "poolB" + ServiceTests.Unique }).ToArray()));
			object id = ServiceTests.Sql("insert into AppPoolTable (PName, PCount, Remark) values (?, 0, ''); select last_insert_rowid()", "poolB" + ServiceTests.Unique);
			// Takes both the table id and the name, and removes the metabase key as well as the
			// table row.
			Assert.True(service.DeleteAppPool(id.ToString(), "poolB" + ServiceTests.Unique, "1"));
			metabase.Load(ServiceTests.Run("metabase.xml"));
			Assert.Null(metabase.SelectSingleNode("//key[@n='AppPools']/key[@n='poolB" + ServiceTests.Unique + "']"));
			Assert.False(ServiceTests.HasRow(service.GetAllAppPool(), "PName", "poolB" + ServiceTests.Unique));
			service.SetAppPool(pools);

			ServiceTests.Sql("insert into AppPoolTable (PName, PCount, Remark) values (?, 0, '')", "poolC" + ServiceTests.Unique);
			// Clears the table; with nothing left to delete, a second call answers false.
			Assert.True(service.DeleteAllAppPool("1"));
			Assert.Empty(service.GetAllAppPool().Tables[0].Rows);
			Assert.False(service.DeleteAllAppPool("1"));
		}

		[Fact]
		public void IISIsStartedAndStopped()
		{
			VirtualMachineService service = ServiceTests.Service();
			// Run creates inetinfo.pid in the run folder and Stop removes it, and GetIISState
			// reports the same word back.
			Assert.True(service.SetIISState("Run"));
			Assert.Equal("Run", service.GetIISState());
			Assert.True(File.Exists(ServiceTests.Run("inetinfo.pid")));
			Assert.True(service.SetIISState("Stop"));
			Assert.Equal("Stop", service.GetIISState());
			Assert.False(File.Exists(ServiceTests.Run("inetinfo.pid")));
		}
	}
}
