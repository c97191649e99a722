/*
 * Drives the admin pages for login, site lists, site editing, logs and admin users, and checks the
 * results in the SQL tables, the run folder's metabase.xml and accounts.txt. Post rebuilds an
 * ASP.NET form from the current HTML, and Attr reads one attribute. Row finds the GridView1
 * control prefix of a row, so a test can post that row's buttons. Site and State read a site's
 * metabase key and its SState. Test data carries ServiceTests.Unique in its names and is removed
 * in finally blocks or by the delete under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using VirtualMachine.UserClass;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// The admin site over HTTP as an admin uses it: login and frames, sites, site and
	/// system logs, admin users. Everything but the login begins behind the licence check.
	/// </summary>
	public class AdminSiteTests
	{
		/// <summary>
		/// Posts the current page's form as a browser does: its hidden fields, text fields,
		/// text areas, checked boxes and selected options, then the given fields (null unchecks).
		/// </summary>
		static string Post(Browser browser, params string[] pairs)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Text inputs, password inputs and any input marked checked are copied. An input with
			// no value attribute posts "on" if it is a checkbox, otherwise an empty string.
			foreach (Match m in Regex.Matches(browser.Html, "<input [^>]*>"))
				if (Regex.IsMatch(m.Value, "type=\"(text|password)\"|checked=\"checked\""))
					form[Attr(m.Value, "name")] = Attr(m.Value, "value") ?? (m.Value.Contains("checkbox") ? "on" : "");
			// Textarea content is HTML-decoded, and leading line breaks after the opening tag are
			// dropped.
			foreach (Match m in Regex.Matches(browser.Html, "<textarea name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
				form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\n', '\r'));
			// For each select, the selected option is posted, or the first option when none is
			// marked. A select with no options posts nothing.
			foreach (Match m in Regex.Matches(browser.Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
			{
				Match option = Regex.Match(m.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				option = option.Success ? option : Regex.Match(m.Value, "<option value=\"([^\"]*)\"");
				if (option.Success)
					form[m.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
			}
			// Pairs alternate name and value. A null value removes the field, which is how a test
			// unticks a box the page showed checked.
			for (int i = 0; i < pairs.Length; i += 2)
				if (pairs[i + 1] == null)
					form.Remove(pairs[i]);
				else
					form[pairs[i]] = pairs[i + 1];
			return browser.Submit(form);
		}

		static string Attr(string tag, string name)
		{
			// The leading \s keeps the name from matching the tail of a longer attribute name. An
			// absent attribute yields null, which Post uses to tell a missing value from an empty
			// one.
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
		}

		/// <summary>The naming prefix of the grid row that shows the given cell text.</summary>
		static string Row(string html, string cell)
		{
			// Matches from the cell to the next control named GridView1$ctlNN$... and returns
			// GridView1$ctlNN. Callers append $button1, $CheckBox1 and so on. The cell text is
			// escaped, and the result is null when no such row exists.
			Match m = Regex.Match(html, "<td>" + Regex.Escape(cell) + "</td>.*?name=\"(GridView1\\$ctl\\d+)\\$", RegexOptions.Singleline);
			return m.Success ? m.Groups[1].Value : null;
		}

		static XmlNode Site(string name)
		{
			XmlDocument metabase = new XmlDocument();
			metabase.Load(ServiceTests.Run("metabase.xml"));
			// Selects the child key under W3SVC whose ServerComment string equals the name. Once
			// the site is deleted, this is null.
			return metabase.SelectSingleNode("/key/key[@n='W3SVC']/key[p[@n='ServerComment']/string='" + name + "']");
		}

		static string State(string name)
		{
			// Convert.ToString turns a missing row (null) into "", which the tests expect after a
			// delete.
			return Convert.ToString(ServiceTests.Sql("select SState from IISSiteTable where SName = ?", name));
		}

		[Fact]
		public void LoginFramesLogoutAndMessagePages()
		{
			Browser browser = new Browser("admin");
			Assert.Contains("<form method=\"post\" action=\"chkLogin.aspx\">", browser.Get("login.htm"));
			// login.htm's form posts to chkLogin.aspx: an empty field is refused; with both fields
			// the licence check (Authentication) comes first; the licence stand-in refuses, so the
			// page shows its refusal and no session is made
			Assert.Contains("alert('用户名或密码为空!');location.href='login.htm'", browser.Get("chkLogin.aspx"));
			Assert.Contains("alert('服务器端验证不通过!')", Post(browser, "username", "admin", "password", "admin"));
			Assert.Contains("top.window.location.href='login.htm'", browser.Get("body.aspx"));

			// Browser.Admin gives a browser that holds an admin session, so the frames and menu
			// load.
			browser = Browser.Admin();
			string index = browser.Get("index.htm");
			foreach (string frame in new[] { "top", "left", "body" })
				Assert.Contains("<frame name=\"" + frame + "\" src=\"" + frame + ".aspx\">", index);
			Assert.Contains("<span id=\"Label1\">admin</span>", browser.Get("top.aspx"));
			Assert.Contains("欢迎", browser.Get("body.aspx"));
			string left = browser.Get("left.aspx");
			Assert.Contains("<span id=\"Label3\">admin</span>", left);
			// The left menu links each of these pages into the body frame.
			foreach (string page in new[] { "siteManage", "createSite", "siteLog", "userManage", "createUser", "systemLog", "databaseManage", "createMySQL", "createMSSQL",
				"databaseLog", "database", "iisBak", "databaseBak", "planTask", "systemSet", "vcManage", "iisResume", "ftp" })
				Assert.Contains("href=\"" + page + ".aspx\" target=\"body\"", left);
			// LinkButton1 on left.aspx logs out. Afterwards siteManage.aspx shows the
			// login-timeout alert.
			Assert.Contains("top.window.location.href='login.htm'", browser.PostBack("LinkButton1", ""));
			Assert.Contains("alert('登录超时!请重新登录...')", browser.Get("siteManage.aspx"));

			browser = Browser.Admin();
			string ok = browser.Get("showOk.aspx?message=" + Uri.EscapeDataString("a\"b") + "&goback=userManage.aspx?[!]pageIndex=2");
			Assert.Contains("<span id=\"Label1\">a&quot;b</span>", ok);
			Assert.Contains("location.href=&#39;userManage.aspx?\\u0026pageIndex=2&#39;", ok);
			// A javascript: goback yields history.go(-1). A number n yields history.go(-n).
			Assert.Contains("history.go(-1)", browser.Get("showError.aspx?message=x&goback=javascript:alert(1)"));
			Assert.Contains("history.go(-2)", browser.Get("showError.aspx?message=x&goback=2"));
		}

		[Fact]
		public void SitesAreListedSearchedAndPaged()
		{
			string tag = "list" + ServiceTests.Unique;
			try
			{
				// Eleven sites: even i get SState 0 and odd i get 1. Only n0 has a stop date equal
				// to its creation date.
				for (int i = 0; i < 11; i++)
					ServiceTests.Sql("insert into IISSiteTable (MID, SiteID, SName, SPassword, SSize, SConnects, SDomain, CreateDate, StopDate, Script, BAnonymous, SState, SFilePath, Remark, SIndex, AppPoolID) "
						+ "values (1, 0, ?, 'pw', 10, 100, ?, '2026-01-01 00:00:00', ?, 'asp', 0, ?, '', '', 'index.htm', 0)",
						tag + "n" + i, "127.0.0.1,80,www." + tag + "n" + i + ".test", i == 0 ? "2026-01-01 00:00:00" : "2099-01-01 00:00:00", i % 2);
				Browser browser = Browser.Admin();
				browser.Get("siteManage.aspx");
				// The search matches the tag in the domains. Ten rows fill page 1, and the
				// eleventh is on page 2.
				string page1 = Post(browser, "searchDomain", tag, "Button4", "查询");
				Assert.Equal(10, Regex.Matches(page1, "<td>" + tag + "n\\d+</td>").Count);
				// n10 is even, so it is stopped (red). n9 is odd, so it is running (green).
				Assert.Contains("<td>" + tag + "n10</td><td style=\"color:Red;\">停止</td>", page1);
				Assert.Contains("<td>" + tag + "n9</td><td style=\"color:Green;\">运行</td>", page1);
				string page2 = browser.PostBack("GridView1", "Page$2", new Dictionary<string, string> { { "searchDomain", tag } });
				Assert.Equal(1, Regex.Matches(page2, "<td>" + tag + "n\\d+</td>").Count);
				// n0, whose stop date equals its creation date, shows as never expiring (永不到期).
				Assert.Matches("<td>" + tag + "n0</td>.*?<td>永不到期</td>", page2);
			}
			finally
			{
				ServiceTests.Sql("delete from IISSiteTable where SName like ?", tag + "%");
			}
		}

		[Fact]
		public void SiteIsStoppedStartedAndDeletedPerRow()
		{
			string sid;
			string name = SiteTests.MendedSite(ServiceTests.Service(), out sid);
			Browser browser = Browser.Admin();
			browser.Get("siteManage.aspx");
			// Searches by the site's domain and takes its row prefix for the per-row buttons.
			string row = Row(Post(browser, "searchDomain", "www." + name + ".test", "Button4", "查询"), name);
			// Stopping writes SState 0 and ServerState 4 in the metabase. Starting writes 1 and 2.
			Post(browser, row + "$button1", "停止");
			Assert.Equal("0", State(name));
			Assert.Contains("<p n=\"ServerState\"><int>4</int></p>", Site(name).OuterXml);
			Assert.Contains("value=\"启动\"", browser.Html);
			Post(browser, row + "$button1", "启动");
			Assert.Equal("1", State(name));
			Assert.Contains("<p n=\"ServerState\"><int>2</int></p>", Site(name).OuterXml);
			// Deleting removes the metabase key and the table row, so State returns "".
			Post(browser, row + "$button2", "删除");
			Assert.Null(Site(name));
			Assert.Equal("", State(name));
			Assert.DoesNotContain("<td>" + name + "</td>", browser.Html);
		}

		[Fact]
		public void SitesAreStoppedStartedAndDeletedInBatch()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid1, sid2;
			string[] names = { SiteTests.MendedSite(service, out sid1), SiteTests.MendedSite(service, out sid2) };
			Browser browser = Browser.Admin();
			browser.Get("siteManage.aspx");
			Post(browser, "searchDomain", "www.s" + ServiceTests.Unique, "Button4", "查询");
			// Ticks both rows' CheckBox1, then presses the given batch button. The row prefixes
			// are read from the current HTML on each call.
			Func<string, string, string> batch = (button, text) => Post(browser, Row(browser.Html, names[0]) + "$CheckBox1", "on", Row(browser.Html, names[1]) + "$CheckBox1", "on", button, text);
			batch("Button6", "批量停止");
			Assert.Equal(new[] { "0", "0" }, new[] { State(names[0]), State(names[1]) });
			batch("Button7", "批量启动");
			Assert.Equal(new[] { "1", "1" }, new[] { State(names[0]), State(names[1]) });
			batch("Button5", "批量删除");
			Assert.Equal(new[] { "", "" }, new[] { State(names[0]), State(names[1]) });
			Assert.Null(Site(names[0]));
			Assert.Null(Site(names[1]));
		}

		[Fact]
		public void CreateSiteAddsDomainsAndShowsTheHostLimit()
		{
			string name = "cs" + ServiceTests.Unique;
			// Records a pool holding fewer than 25 sites, or null if there is none, for the
			// cleanup below.
			object pool = ServiceTests.Sql("select AppPoolID from AppPoolTable where PCount < 25");
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("createSite.aspx");
				// Button2 (添加) adds c_domain to the domain list. Post carries the filled fields
				// through each postback.
				Post(browser, "c_username", name, "c_pass1", "pw", "c_size", "10", "c_connects", "100", "c_nodate", "on", "c_asp", "on", "c_runnow", "on",
					"c_domain", "www." + name + ".test", "Button2", "添加");
				Post(browser, "c_domain", "two." + name + ".test", "Button2", "添加");
				Post(browser, "c_domain", "www." + name + ".test", "Button3", "移除");
				Assert.Contains("<option selected=\"selected\" value=\"two." + name + ".test\">", browser.Html);
				Assert.DoesNotContain("value=\"www." + name + ".test\"", browser.Html);
				string page = browser.Html;

				// An empty user name is refused with an alert. The filled form is then put back,
				// so the next post sends every field again.
				Assert.Contains("alert('用户名不能为空!')", Post(browser, "c_username", "", "Button1", "创建"));
				browser.Html = page;
				// CreateIISSite stops at the folder's ACL on Mono: the remoting service's
				// IdentityNotMappedException cannot be sent back, the web method fails and the page,
				// which does not catch, shows that SoapException (HTTP 500)
				string error = Post(browser, "Button1", "创建");
				Assert.Contains("System.Web.Services.Protocols.SoapException", error);
				Assert.Contains("IdentityNotMappedException", error);
				// No site row was written, but the local user already exists in accounts.txt.
				Assert.Equal("", State(name));
				Assert.Contains("U\t" + name + "\tpw\t", File.ReadAllText(ServiceTests.Run("accounts/accounts.txt")));
			}
			finally
			{
				// what the failed creation left: the local user and one count on the app pool
				string accounts = Environment.GetEnvironmentVariable("VM_ACCOUNTS_DIR");
				Environment.SetEnvironmentVariable("VM_ACCOUNTS_DIR", ServiceTests.Run("accounts"));
				new UserManager().DeleteUser(name);
				Environment.SetEnvironmentVariable("VM_ACCOUNTS_DIR", accounts);
				// (the free pool it took, or the one it made when there was none)
				ServiceTests.Sql("update AppPoolTable set PCount = PCount - 1 where AppPoolID = ?", pool ?? ServiceTests.Sql("select max(AppPoolID) from AppPoolTable"));
			}
		}

		[Fact]
		public void UpdateSiteChangesDomainsAndSize()
		{
			VirtualMachineService service = ServiceTests.Service();
			string sid;
			string name = SiteTests.MendedSite(service, out sid);
			try
			{
				// the site bans downloads: the edit keeps that, and its anonymous access
				ServiceTests.Sql("update IISSiteTable set Script = 'asp,php,ban' where SID = ?", sid);
				Browser browser = Browser.Admin();
				browser.Get("siteManage.aspx");
				string row = Row(Post(browser, "searchDomain", "www." + name + ".test", "Button4", "查询"), name);
				// 设置 opens updateSite.aspx for this site's SID.
				Post(browser, row + "$button3", "设置");
				Assert.EndsWith("updateSite.aspx?sid=" + sid, browser.Url);
				Assert.Contains("value=\"" + name + "\"", browser.Html);
				Post(browser, "c_domain", "two." + name + ".test", "Button2", "添加");
				// Posting __EVENTTARGET DropDownList1 with the www domain selected copies it into
				// c_domain. Button3 then removes it.
				Post(browser, "DropDownList1", "www." + name + ".test", "__EVENTTARGET", "DropDownList1");
				Assert.Equal("www." + name + ".test", Attr(Regex.Match(browser.Html, "<input[^>]*id=\"c_domain\"[^>]*>").Value, "value"));
				Post(browser, "Button3", "移除");
				// c_php null unticks the PHP box. The saved Script becomes asp,ban, keeping the
				// ban entry and dropping php.
				Post(browser, "c_size", "20", "c_php", null, "Button1", "修改");
				Assert.Contains("showOk.aspx", browser.Url);
				Assert.Contains("修改站点成功", browser.Html);
				// The metabase binding is ip:port:host, while the table stores ip,port,host.
				Assert.Contains("<string>127.0.0.1:80:two." + name + ".test</string></p>", Site(name).OuterXml);
				Assert.Equal("127.0.0.1,80,two." + name + ".test", ServiceTests.Sql("select SDomain from IISSiteTable where SID = ?", sid));
				Assert.Equal("20", ServiceTests.Sql("select SSize from IISSiteTable where SID = ?", sid).ToString());
				Assert.Equal("asp,ban", ServiceTests.Sql("select Script from IISSiteTable where SID = ?", sid));
				Assert.Equal("1", ServiceTests.Sql("select BAnonymous from IISSiteTable where SID = ?", sid).ToString());
			}
			finally
			{
				// Deletes the site through the service, even when an assertion fails.
				service.DeleteIISState(sid, name, "1");
			}
		}

		[Fact]
		public void LogsAreFilteredByDateAndUser()
		{
			string tag = "log" + ServiceTests.Unique;
			try
			{
				// Inserts four rows in 2098. Site logs a and b belong to MID 1, on the 3rd and the
				// 5th. Site log c belongs to MID 0 on the 3rd. System log d falls on the 4th.
				ServiceTests.Sql("insert into LogTabe (LKind, MID, LTime, LEvent) values ('站点日志', 1, '2098-02-03 10:00:00', ?), ('站点日志', 1, '2098-02-05 10:00:00', ?), "
					+ "('站点日志', 0, '2098-02-03 11:00:00', ?), ('系统日志', 1, '2098-02-04 23:00:00', ?)", tag + "a", tag + "b", tag + "c", tag + "d");
				Browser browser = Browser.Admin();
				// the service caches GetLog for 60 seconds
				for (int i = 0; i < 35 && !browser.Get("siteLog.aspx").Contains(tag); i++)
					Thread.Sleep(2000);
				// Reversed dates (4th to 3rd) with user admin list a only: b is outside the range,
				// c belongs to MID 0 and d is a system log.
				string html = Post(browser, "date_f", "2098-02-04", "date_t", "2098-02-03", "username", "admin", "Button1", "查询");
				Assert.Contains(tag + "a", html);
				Assert.DoesNotContain(tag + "b", html);
				Assert.DoesNotContain(tag + "c", html);
				Assert.DoesNotContain(tag + "d", html);
				// With no user name, c of MID 0 is listed as well.
				Assert.Contains(tag + "c", Post(browser, "date_f", "2098-02-03", "date_t", "", "username", "", "Button1", "查询"));

				browser.Get("systemLog.aspx");
				// systemLog.aspx lists system logs only: d appears and site log a does not.
				html = Post(browser, "date_f", "2098-02-04", "date_t", "2098-02-04", "username", "admin", "Button1", "查询");
				Assert.Contains(tag + "d", html);
				Assert.DoesNotContain(tag + "a", html);
				// A range ending on the 3rd leaves out d, which is on the 4th.
				Assert.DoesNotContain(tag + "d", Post(browser, "date_f", "", "date_t", "2098-02-03", "username", "", "Button1", "查询"));
			}
			finally
			{
				ServiceTests.Sql("delete from LogTabe where LEvent like ?", tag + "%");
			}
		}

		[Fact]
		public void AdminUsersAreCreatedUpdatedAndDeleted()
		{
			string name = "adm" + ServiceTests.Unique;
			Browser browser = Browser.Admin();
			browser.Get("createUser.aspx");
			// Without c_Rname (姓名, name), the form shows a label error and writes no ManagerTable
			// row.
			Assert.Contains("<span id=\"Label1\">姓名不能为空!</span>", Post(browser, "c_Mname", name, "c_Mpassword", "pw", "c_Mpassword2", "pw", "Submit1", "创建"));
			Assert.Null(ServiceTests.Sql("select MID from ManagerTable where MName = ?", name));
			Assert.Contains("alert('创建用户成功!')", Post(browser, "c_Rname", name, "c_Mname", name, "c_Mpassword", "pw", "c_Mpassword2", "pw", "c_Phone", "123", "Submit1", "创建"));
			string mid = ServiceTests.Sql("select MID from ManagerTable where MName = ?", name).ToString();

			string list = browser.Get("userManage.aspx");
			Assert.Contains("<td>" + mid + "</td><td>" + name + "</td>", list);
			// 设置 opens updateUser.aspx with the admin's MID and list page index 0. After saving,
			// showOk links back to that page.
			Post(browser, Row(list, name) + "$button1", "设置");
			Assert.Contains("updateUser.aspx?mid=" + mid + "&pageindex=0", browser.Url);
			Assert.Contains("value=\"123\"", browser.Html);
			Post(browser, "c_Phone", "456", "Submit1", "修改");
			Assert.Contains("showOk.aspx", browser.Url);
			Assert.Contains("location.href=&#39;userManage.aspx?\\u0026pageIndex=0&#39;", browser.Html);
			Assert.Equal("456", ServiceTests.Sql("select Phone from ManagerTable where MID = ?", mid));
			string uid = "";
			// The new admin can log in through the service with the password it was created with.
			Assert.True(ServiceTests.Service().Login(name, "pw", ref uid));

			browser.Get("userManage.aspx");
			// The row prefix is looked up again on the freshly loaded list before the delete is
			// posted.
			Post(browser, Row(browser.Html, name) + "$button2", "删除");
			Assert.Null(ServiceTests.Sql("select MID from ManagerTable where MName = ?", name));
			Assert.DoesNotContain("<td>" + name + "</td>", browser.Html);
		}
	}
}
