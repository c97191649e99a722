/*
 * Drives the client site over HTTP with Browser and checks each effect where it lands: the service
 * database through ServiceTests.Sql, metabase.xml, accounts.txt and the sqlservr.dat state file.
 * Login posts login.htm's form to chkLogin.aspx, and h_type picks a site user ("ftp") or a
 * database user ("database"). Each page action is a Get followed by a Submit, because Submit posts
 * the hidden fields of the last page fetched. Each test makes its own site or database and deletes
 * it through the service at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// The client site (/client) as a hosted customer uses it: a site (FTP) user on vcBase.aspx,
	/// a database user on database.aspx.
	/// </summary>
	public class ClientSiteTests
	{
		/// <summary>Posts login.htm's form to chkLogin.aspx.</summary>
		static Browser Login(string name, string password, string type)
		{
			Browser browser = new Browser("client");
			browser.Get("login.htm");
			// Submit posts to the browser's current Url, so pointing Url at chkLogin.aspx sends
			// login.htm's hidden fields plus these three fields there. The reply, after any
			// redirect, becomes the new page.
			browser.Url = new Uri(new Uri(browser.Url), "chkLogin.aspx").ToString();
			browser.Submit(new Dictionary<string, string> { { "loginname", name }, { "password", password }, { "h_type", type } });
			return browser;
		}

		static string Site(string name, string column)
		{
			// Returns one column of the IISSiteTable row whose SName equals name. The column is
			// put into the SQL text, while name is bound to the ? parameter.
			return ServiceTests.Sql("select " + column + " from IISSiteTable where SName = ?", name).ToString();
		}

		static string Db(string name, string column)
		{
			return ServiceTests.Sql("select " + column + " from DataBaseTable where DBName = ?", name).ToString();
		}

		static string Metabase(string name, string path)
		{
			XmlDocument metabase = new XmlDocument();
			metabase.Load(ServiceTests.Run("metabase.xml"));
			return string.Join(";", metabase.SelectNodes("/key/key[@n='W3SVC']/key[p[@n='ServerComment']/string='" + name + "']/" + path)
				.Cast<XmlNode>().Select(n => n.InnerText));
		}

		[Fact]
		public void SiteUserLogsInAndSeesTheSite()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid, name = SiteTests.MendedSite(service, out sid);
			Browser browser = Login(name, "wrong", "ftp");
			Assert.Contains("登录失败", browser.Html);

			browser = Login(name, "pw", "ftp");
			Assert.EndsWith("/vcBase.aspx", browser.Url);
			foreach (string shown in new[] { "127.0.0.1", name, "2099-01-01", "asp,php", "100", "www." + name + ".test", "index.htm" })
				Assert.Contains(shown, browser.Html);
			Assert.Contains("vcBase.aspx", browser.Get("vcMain.aspx"));
			// The logged-in browser's vcMain.aspx page mentions vcBase.aspx, while a new browser
			// without the session cookie gets a page mentioning login.htm.
			Assert.Contains("login.htm", new Browser("client").Get("vcMain.aspx"));
			Assert.True(service.DeleteIISState(sid, name, "1"));
		}

		[Fact]
		public void SiteUserChangesPasswordDomainsAndDefaultDocuments()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid, name = SiteTests.MendedSite(service, out sid);
			Browser browser = Login(name, "pw", "ftp");

			// Button1's name in the post selects the password button. The new password must reach
			// both the SPassword column and the tab-separated U line of accounts.txt.
			browser.Submit(new Dictionary<string, string> { { "c_password", "pw2" }, { "Button1", "修改密码" } });
			Assert.Equal("pw2", Site(name, "SPassword"));
			Assert.Contains("U\t" + name + "\tpw2\t", File.ReadAllText(ServiceTests.Run("accounts/accounts.txt")));

			browser.Get("vcBase.aspx");
			browser.Submit(new Dictionary<string, string> { { "c_add_domains", "two." + name + ".test" }, { "Button2", "添加" } });
			// The database stores entries as "ip,port,host" joined by ";", while the metabase
			// stores the same bindings as "ip:port:host".
			Assert.Equal("127.0.0.1,80,www." + name + ".test;127.0.0.1,80,two." + name + ".test", Site(name, "SDomain"));
			Assert.Equal("127.0.0.1:80:www." + name + ".test;127.0.0.1:80:two." + name + ".test", Metabase(name, "p[@n='ServerBindings']/*"));
			Assert.Contains("two." + name + ".test", browser.Get("vcBase.aspx"));
			// a domain holding the entries' separator is not added, and the page still opens
			browser.Submit(new Dictionary<string, string> { { "c_add_domains", "three." + name + ".test;four." + name + ".test" }, { "Button2", "添加" } });
			Assert.Equal("127.0.0.1,80,www." + name + ".test;127.0.0.1,80,two." + name + ".test", Site(name, "SDomain"));
			// Submit reuses the hidden fields of the last page fetched, so vcBase.aspx is fetched
			// again before each new form.
			browser.Get("vcBase.aspx");
			browser.Submit(new Dictionary<string, string> { { "c_add_domains", "www." + name + ".test.cn" }, { "Button2", "添加" } });
			browser.Get("vcBase.aspx?delDomain=www." + name + ".test");
			// Deleting the first domain through the delDomain query leaves the SDomain value
			// starting with ";" where that entry stood. The metabase lists only the two remaining
			// bindings.
			Assert.Equal(";127.0.0.1,80,two." + name + ".test;127.0.0.1,80,www." + name + ".test.cn", Site(name, "SDomain"));
			Assert.Equal("127.0.0.1:80:two." + name + ".test;127.0.0.1:80:www." + name + ".test.cn", Metabase(name, "p[@n='ServerBindings']/*"));

			browser.Get("vcBase.aspx");
			browser.Submit(new Dictionary<string, string> { { "c_sindex", "index.php,default.htm" }, { "Button3", "修改" } });
			Assert.Equal("index.php,default.htm", Site(name, "SIndex"));
			Assert.Equal("index.php,default.htm", Metabase(name, "key[@n='Root']/p[@n='DefaultDoc']/*"));
			Assert.True(service.DeleteIISState(sid, name, "1"));
		}

		static Browser DatabaseUser(VirtualMachineService service, string name, string type)
		{
			string error = "";
			Assert.True(service.CreateDateBase("1", name, "pw1", type, "10", DateTime.Now.ToShortDateString(), DateTime.Now.AddYears(1).ToShortDateString(), "", "", ref error), error);
			Assert.Contains("登录失败", Login(name, "wrong", "database").Html);
			Browser browser = Login(name, "pw1", "database");
			Assert.EndsWith("/database.aspx", browser.Url);
			Assert.Contains(name, browser.Html);
			return browser;
		}

		/// <summary>
		/// Reloads database.aspx to get current hidden fields, then posts the button's name with
		/// any value ("x"), which is how a WebForms submit button is identified. The optional field
		/// and value add one more input, such as a new password.
		/// </summary>
		static void Click(Browser browser, string button, string field = null, string value = null)
		{
			browser.Get("database.aspx");
			Dictionary<string, string> fields = new Dictionary<string, string> { { button, "x" } };
			if (field != null)
				fields[field] = value;
			browser.Submit(fields);
		}

		[Fact]
		public void MsSqlDatabaseUserChangesPasswordStartsAndStops()
		{
			VirtualMachineService service = ServiceTests.Service();
			string name = "cm" + ServiceTests.Unique;
			Browser browser = DatabaseUser(service, name, "MSSQL");
			string dir = ServiceTests.Run("mssqldata/" + name), state = ServiceTests.Run("sqlservr-data/sqlservr.dat");
			// Empty .mdf and .LDF files in the database folder let the start step succeed.
			// DatabaseTests shows the start failing without them.
			File.WriteAllText(Path.Combine(dir, name + ".mdf"), "");
			File.WriteAllText(Path.Combine(dir, name + ".LDF"), "");

			Click(browser, "Button3", "c_password1", "pw2");
			Assert.Equal("pw2", Db(name, "DBPassword"));
			Assert.Contains("L\t" + name + "\tpw2", File.ReadAllText(state));
			Click(browser, "Button2");
			Assert.Equal("1", Db(name, "DBState"));
			// Button2 starts the database, giving DBState "1" and a "U\tname\tname" line in the
			// state file. Button1 stops it again and removes that line.
			Assert.Contains("U\t" + name + "\t" + name, File.ReadAllText(state));
			Click(browser, "Button1");
			Assert.Equal("0", Db(name, "DBState"));
			Assert.DoesNotContain("U\t" + name + "\t" + name, File.ReadAllText(state));
			Assert.True(service.DeleteDBUSer(Db(name, "DBID"), name, "MSSQL", "1"));
		}

		[Fact]
		public void MySqlDatabaseUserStartsAndStopsAndKeepsPasswordOnMariaDb()
		{
			VirtualMachineService service = ServiceTests.Service();
			string name = "cy" + ServiceTests.Unique;
			Browser browser = DatabaseUser(service, name, "MYSQL");

			Click(browser, "Button2");
			Assert.Equal("1", Db(name, "DBState"));
			Assert.Contains("GRANT SELECT, INSERT, UPDATE, DELETE ON `" + name + "`.*", DatabaseTests.Grants(name));
			// MariaDB's mysql.user is a view: the password change fails and the old one stays.
			Click(browser, "Button4", "c_password2", "pw2");
			Assert.Equal("pw1", Db(name, "DBPassword"));
			Click(browser, "Button1");
			Assert.Equal("0", Db(name, "DBState"));
			Assert.DoesNotContain("SELECT", DatabaseTests.Grants(name));
			Assert.True(service.DeleteDBUSer(Db(name, "DBID"), name, "MYSQL", "1"));
		}
	}
}
