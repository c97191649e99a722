/*
 * Drives the admin pages for databases, logs, backups, the scheduled task and settings through a
 * Browser that already holds an admin session. Each effect is then checked by reading it back from
 * the service, database rows, grant lists, files in the run folder or the config object. Post
 * rebuilds a page's form from its text inputs before overriding fields, Field reads back a shown
 * value, and RowButton presses a button inside one database's table row. Databases and log rows
 * are created with ServiceTests.Unique in their names and are deleted at the end of each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using WebReference;
using Xunit;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// Admin site, database and settings pages, behind the licence (a seeded session), used as an
	/// admin would; the effects are read from the service, MariaDB, the SQL Server stand-in and the
	/// install folder. Settings changed are set back.
	/// </summary>
	public class AdminSettingsTests
	{
		/// <summary>
		/// These are the passwords the config reports for sa and root, as asserted in the settings
		/// test. Posting them counts as correct, and any other value is refused.
		/// </summary>
		const string RootPassword = "root-Secret1", SaPassword = "sa-Secret1";

		/// <summary>Posts the current page's form as a browser does: its text fields as shown, then the given ones.</summary>
		static string Post(Browser browser, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			// Only inputs with type="text" are copied. Checkboxes, buttons and other inputs are
			// left out, so any of these a post needs must be passed in fields. The first name and
			// value attributes in each tag are used, and a tag with no value attribute posts an
			// empty string.
			foreach (Match m in Regex.Matches(browser.Html, "<input[^>]*type=\"text\"[^>]*>"))
			{
				string name = Regex.Match(m.Value, " name=\"([^\"]*)\"").Groups[1].Value;
				form[name] = WebUtility.HtmlDecode(Regex.Match(m.Value, " value=\"([^\"]*)\"").Groups[1].Value);
			}
			// fields alternate name and value, so the count must be even. Later pairs overwrite
			// the page's values: Post(browser, "c_size", "20") changes one field and keeps the
			// rest as shown.
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return browser.Submit(form);
		}

		/// <summary>The value shown in a page's input field.</summary>
		static string Field(Browser browser, string name)
		{
			// The name goes into the pattern unescaped, so it must hold no regex metacharacters. A
			// missing input or a missing value attribute yields an empty string.
			Match tag = Regex.Match(browser.Html, "<input[^>]* name=\"" + name + "\"[^>]*>");
			return WebUtility.HtmlDecode(Regex.Match(tag.Value, " value=\"([^\"]*)\"").Groups[1].Value);
		}

		/// <summary>Clicks a button of databaseManage.aspx in the row of the named database.</summary>
		static void RowButton(Browser browser, string name, string text)
		{
			// The lazy .*? with Singleline takes the text from the name's cell up to the first
			// </tr> after it, that is, that one row. The cell must hold exactly the name.
			string row = Regex.Match(browser.Html, "<td>" + name + "</td>.*?</tr>", RegexOptions.Singleline).Value;
			// Within the row, the control whose value equals the button text supplies the name.
			// Posting just that name and value is how the page learns which button was clicked.
			browser.Submit(new Dictionary<string, string> { { Regex.Match(row, "name=\"([^\"]+)\" value=\"" + text + "\"").Groups[1].Value, text } });
		}

		[Fact]
		public void CreateMySqlPageRefusesEmptyFieldsAndCreates()
		{
			VirtualMachineService service = ServiceTests.Service();
			Browser browser = Browser.Admin();
			string name = "pm" + ServiceTests.Unique;
			browser.Get("createMySQL.aspx");
			// Only the button is posted, so the first check fires: database name cannot be empty.
			// Each refusal case reloads the page so Post starts from a fresh form.
			Assert.Contains("数据库名不能为空", Post(browser, "Button1", "创建"));
			browser.Get("createMySQL.aspx");
			// With a name and size but no password, the password-empty message appears. The next
			// case adds the password and gets the empty expiry-date message.
			Assert.Contains("数据库密码不能为空", Post(browser, "c_dbname", name, "c_size", "10", "Button1", "创建"));
			browser.Get("createMySQL.aspx");
			Assert.Contains("数据库到期时间不能为空", Post(browser, "c_dbname", name, "c_size", "10", "c_Password1", "pw1", "Button1", "创建"));
			browser.Get("createMySQL.aspx");
			// c_nodate=on means no expiry. The row then carries its creation date as its stop
			// date, as asserted below.
			Post(browser, "c_dbname", name, "c_size", "10", "c_Password1", "pw1", "c_nodate", "on", "c_remark", "r1", "Button1", "创建");
			Assert.Contains("showOk.aspx", browser.Url);
			DataRow row = DatabaseTests.Row(service, name);
			Assert.Equal("MYSQL", row["DBType"].ToString());
			Assert.Equal(row["CreateDate"], row["StopDate"]);
			Assert.Equal("r1", row["Remark"].ToString());
			// Creation leaves a folder under mysql/data and a grant entry for the name.
			Assert.True(Directory.Exists(ServiceTests.Run("mysql/data/" + name)));
			Assert.NotNull(DatabaseTests.Grants(name));

			browser.Get("createMySQL.aspx");
			// Creating the same name again fails and lands on showError.aspx.
			Post(browser, "c_dbname", name, "c_size", "10", "c_Password1", "pw1", "c_nodate", "on", "Button1", "创建");
			Assert.Contains("showError.aspx", browser.Url);
			Assert.True(service.DeleteDBUSer(row["DBID"].ToString(), name, "MYSQL", "1"));
		}

		[Fact]
		public void CreateMsSqlPageRefusesEmptyFieldsAndCreates()
		{
			VirtualMachineService service = ServiceTests.Service();
			Browser browser = Browser.Admin();
			string name = "ps" + ServiceTests.Unique;
			browser.Get("createMSSQL.aspx");
			// A name without a size is refused with the empty-size message.
			Assert.Contains("数据库大小不能为空", Post(browser, "c_dbname", name, "Button1", "创建"));
			browser.Get("createMSSQL.aspx");
			// An explicit stop date one year ahead. StopDate keeps only the date part, so it
			// equals today plus one year at midnight.
			Post(browser, "c_dbname", name, "c_size", "10", "c_Password1", "pw1", "c_stopdate", DateTime.Now.AddYears(1).ToShortDateString(), "Button1", "创建");
			Assert.Contains("showOk.aspx", browser.Url);
			DataRow row = DatabaseTests.Row(service, name);
			Assert.Equal("MSSQL", row["DBType"].ToString());
			Assert.Equal(DateTime.Now.AddYears(1).Date, (DateTime)row["StopDate"]);
			Assert.True(Directory.Exists(ServiceTests.Run("mssqldata/" + name)));
			// sqlservr.dat holds the login as a tab-separated line: L, name, password.
			Assert.Contains("L\t" + name + "\tpw1", File.ReadAllText(ServiceTests.Run("sqlservr-data/sqlservr.dat")));
			Assert.True(service.DeleteDBUSer(row["DBID"].ToString(), name, "MSSQL", "1"));
		}

		[Fact]
		public void DatabaseListStartsStopsOpensAndDeletes()
		{
			VirtualMachineService service = ServiceTests.Service();
			string name = "pl" + ServiceTests.Unique, error = "";
			// The database is created through the service, not the page. The service's error text
			// is the assertion message if this fails.
			Assert.True(service.CreateDateBase("1", name, "pw1", "MYSQL", "10", DateTime.Now.ToShortDateString(), DateTime.Now.AddYears(1).ToShortDateString(), "", "", ref error), error);
			string id = DatabaseTests.Row(service, name)["DBID"].ToString();
			Browser browser = Browser.Admin();
			browser.Get("databaseManage.aspx");
			// The listed row holds the name, then MYSQL, then a cell ending in 停止 (stopped).
			Assert.Matches("<td>" + name + "</td><td>MYSQL</td>.*?停止</td>", browser.Html);
			// MySQL runs, so the row's buttons are enabled on the first load
			Assert.DoesNotMatch("(?s)<td>" + name + "</td>((?!</tr>).)*disabled", browser.Html);

			// Starting sets DBState to 1 and grants SELECT. Stopping sets it back to 0 and removes
			// SELECT, so the grants follow the state.
			RowButton(browser, name, "启动");
			Assert.Equal("1", DatabaseTests.Row(service, name)["DBState"].ToString());
			Assert.Contains("SELECT", DatabaseTests.Grants(name));
			Assert.Matches("<td>" + name + "</td>.*?运行</td>", browser.Html);
			RowButton(browser, name, "停止");
			Assert.Equal("0", DatabaseTests.Row(service, name)["DBState"].ToString());
			Assert.DoesNotContain("SELECT", DatabaseTests.Grants(name));

			// 设置 (settings) moves to the edit page for this DBID. The list is loaded again before
			// deleting, because the browser is now on another page.
			RowButton(browser, name, "设置");
			Assert.EndsWith("updateDataBase.aspx?dbid=" + id, browser.Url);
			browser.Get("databaseManage.aspx");
			// Deleting removes the row, the grants, the data folder and the row in the returned
			// list.
			RowButton(browser, name, "删除");
			Assert.Null(DatabaseTests.Row(service, name));
			Assert.Null(DatabaseTests.Grants(name));
			Assert.False(Directory.Exists(ServiceTests.Run("mysql/data/" + name)));
			Assert.DoesNotContain("<td>" + name + "</td>", browser.Html);
		}

		[Fact]
		public void UpdateDataBasePageSavesTheRow()
		{
			VirtualMachineService service = ServiceTests.Service();
			string name = "pu" + ServiceTests.Unique, error = "", today = DateTime.Now.ToShortDateString();
			// The start and stop dates are both today, which the edit page shows as c_nodate
			// checked.
			Assert.True(service.CreateDateBase("1", name, "pw1", "MYSQL", "10", today, today, "", "", ref error), error);
			string id = DatabaseTests.Row(service, name)["DBID"].ToString();
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("updateDataBase.aspx?dbid=" + id);
				Assert.Equal(name, Field(browser, "c_dbname"));
				Assert.Equal("10", Field(browser, "c_size"));
				Assert.Contains("checked", Regex.Match(browser.Html, "<input[^>]*name=\"c_nodate\"[^>]*>").Value);
				// A blank size is refused even with the other fields valid.
				Assert.Contains("数据库大小不能为空", Post(browser, "c_size", "", "c_nodate", "on", "c_state", "0", "Button1", "修改"));

				browser.Get("updateDataBase.aspx?dbid=" + id);
				// Post does not carry checkboxes, so c_nodate is unchecked and the typed stop date
				// two years out is used. c_state 1 also starts the database, which grants SELECT.
				Post(browser, "c_size", "20", "c_stopdate", DateTime.Now.AddYears(2).ToShortDateString(), "c_state", "1", "c_remark", "r2", "Button1", "修改");
				Assert.Contains("showOk.aspx", browser.Url);
				DataRow row = DatabaseTests.Row(service, name);
				Assert.Equal("20", row["DBSize"].ToString());
				Assert.Equal("1", row["DBState"].ToString());
				Assert.Equal("r2", row["Remark"].ToString());
				Assert.Equal(DateTime.Now.AddYears(2).Date, (DateTime)row["StopDate"]);
				Assert.Contains("SELECT", DatabaseTests.Grants(name));
			}
			finally
			{
				service.DeleteDBUSer(id, name, "MYSQL", "1");
			}
		}

		[Fact]
		public void DatabaseLogFiltersByDatesAndAdmin()
		{
			string a = "logA" + ServiceTests.Unique, b = "logB" + ServiceTests.Unique, c = "logC" + ServiceTests.Unique;
			// Inserts three rows for MID 1: database-log entries a on 3 Feb at 10:00 and b on 5
			// Feb at 23:00, and a system-log entry c on 4 Feb.
			ServiceTests.Sql("insert into LogTabe (LKind, MID, LTime, LEvent) values ('数据库日志', 1, '2001-02-03 10:00:00', ?), ('数据库日志', 1, '2001-02-05 23:00:00', ?), ('系统日志', 1, '2001-02-04 10:00:00', ?)", a, b, c);
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("databaseLog.aspx");
				// The dates are posted in reverse order (5th to 3rd), yet both database entries
				// appear, b at 23:00 included. The reversed range is accepted and whole days are
				// covered. The system entry c is never listed.
				string html = Post(browser, "date_f", "2001-02-05", "date_t", "2001-02-03", "Button1", "查询");
				Assert.Contains(a, html);
				Assert.Contains(b, html);
				Assert.DoesNotContain(c, html);
				// Starting the range on the 4th drops a, which is from the 3rd.
				html = Post(browser, "date_f", "2001-02-04", "date_t", "2001-02-06", "Button1", "查询");
				Assert.DoesNotContain(a, html);
				Assert.Contains(b, html);
				// An empty from-date, to the 4th, with user admin: a only.
				html = Post(browser, "date_f", "", "date_t", "2001-02-04", "username", "admin", "Button1", "查询");
				Assert.Contains(a, html);
				Assert.DoesNotContain(b, html);
				// The grid's page event is posted with date_t again, and page 1 still shows a but
				// not b.
				Assert.Contains(a, browser.PostBack("GridView1", "Page$1", new Dictionary<string, string> { { "date_t", "2001-02-04" } }));
				Assert.DoesNotContain(b, browser.Html);
				// An admin name with no rows filters everything out.
				Assert.DoesNotContain(a, Post(browser, "date_t", "2001-02-04", "username", "nobody", "Button1", "查询"));
			}
			finally
			{
				ServiceTests.Sql("delete from LogTabe where LEvent in (?, ?, ?)", a, b, c);
			}
		}

		[Fact]
		public void DatabaseSettingsSaveFilePathAndTestPasswords()
		{
			VirtualMachineService service = ServiceTests.Service();
			string path = service.GetDBFilePath();
			Browser browser = Browser.Admin();
			browser.Get("database.aspx");
			// c_sqlsrc shows the service's database file path. Saving a new path changes it, and
			// the finally block restores the old one.
			Assert.Equal(path, Field(browser, "c_sqlsrc"));
			try
			{
				Post(browser, "c_sqlsrc", ServiceTests.Run("mssqldata" + ServiceTests.Unique), "Button1", "保存");
				Assert.Equal(ServiceTests.Run("mssqldata" + ServiceTests.Unique), service.GetDBFilePath());
			}
			finally
			{
				service.SetDBFilePath(path);
			}

			// A wrong sa password reports failure (修改SA密码失败), and the stored value stays
			// unchanged. Posting the current one reports success. The root field below behaves the
			// same way.
			Assert.Contains("修改SA密码失败", Post(browser, "c_sa", "wrong", "Button2", "保存"));
			Assert.Equal(SaPassword, ServiceTests.Config().GetSaPassword());
			Assert.Contains("修改SA密码成功", Post(browser, "c_sa", SaPassword, "Button2", "保存"));
			Assert.Equal(SaPassword, ServiceTests.Config().GetSaPassword());
			Assert.Contains("修改Root密码失败", Post(browser, "c_root", "wrong", "Button3", "保存"));
			Assert.Equal(RootPassword, ServiceTests.Config().GetRootPassword());
			Assert.Contains("修改Root密码成功", Post(browser, "c_root", RootPassword, "Button3", "保存"));
			Assert.Equal(RootPassword, ServiceTests.Config().GetRootPassword());
		}

		[Fact]
		public void BackupPagesWriteToTheTypedPath()
		{
			string dir = ServiceTests.Run("databackup"), name = "pb" + ServiceTests.Unique;
			Directory.CreateDirectory(dir);
			Browser browser = Browser.Admin();
			browser.Get("iisBak.aspx");
			// The IIS backup field starts with a default path under D:\IISBak.
			Assert.StartsWith("D:\\IISBak", Field(browser, "c_iisbak"));
			// An IIS backup writes the typed file, and also metabase files named name.MD* in
			// MetaBack.
			Post(browser, "c_iisbak", dir + "\\" + name + ".IISBak", "Button1", "备份");
			Assert.Contains("showOk.aspx", browser.Url);
			Assert.True(File.Exists(Path.Combine(dir, name + ".IISBak")));
			string[] metabase = Directory.GetFiles(ServiceTests.Run("MetaBack"), name + ".MD*");
			Assert.NotEmpty(metabase);
			browser.Get("iisBak.aspx");
			Post(browser, "c_iisdbbak", dir + "\\" + name + ".IISDBBak", "Button2", "备份");
			Assert.Contains("showOk.aspx", browser.Url);
			// ReadXml throws if the file is not a readable DataSet, so this line is the check.
			new DataSet().ReadXml(Path.Combine(dir, name + ".IISDBBak"));

			browser.Get("databaseBak.aspx");
			Post(browser, "c_dbbak", dir + "\\" + name + ".DBBak", "Button1", "开始备份");
			Assert.Contains("showOk.aspx", browser.Url);
			new DataSet().ReadXml(Path.Combine(dir, name + ".DBBak"));
			browser.Get("databaseBak.aspx");
			// A path in a folder that does not exist sends the browser to showError.aspx.
			Post(browser, "c_dbbak", "/no/such/folder/" + name + ".DBBak", "Button1", "开始备份");
			Assert.Contains("showError.aspx", browser.Url);

			// Removes the metabase files and the three backup files.
			foreach (string file in metabase.Concat(new[] { ".IISBak", ".IISDBBak", ".DBBak" }.Select(e => Path.Combine(dir, name + e))))
				File.Delete(file);
		}

		[Fact]
		public void PlanTaskPageSetsTimeAndState()
		{
			VirtualMachineService service = ServiceTests.Service();
			// The current time and state are saved for the finally block. The new time is 12 hours
			// ahead, in HH:mm.
			string time = service.GetPlanTime(), state = service.GetPlanTimeState(), later = DateTime.Now.AddHours(12).ToString("HH:mm");
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("planTask.aspx");
				Assert.Equal(time, Field(browser, "Text1"));
				Post(browser, "Text1", later, "Button1", "修改");
				Assert.Contains("showOk.aspx", browser.Url);
				// Saving a time also sets the state to Run.
				Assert.Equal(later, service.GetPlanTime());
				Assert.Equal("Run", service.GetPlanTimeState());

				browser.Get("planTask.aspx");
				// Button2's label names the action it will take: 停止 (stop) while running, and 运行
				// (run) once stopped.
				Assert.Equal("停止", Field(browser, "Button2"));
				Post(browser, "Button2", "停止");
				Assert.Equal("Stop", service.GetPlanTimeState());
				browser.Get("planTask.aspx");
				Post(browser, "Button2", "运行");
				Assert.Equal("Run", service.GetPlanTimeState());
			}
			finally
			{
				service.SetPlanTime(time);
				service.SetPlanTimeState(state);
			}
		}

		[Fact]
		public void SystemSetPageSavesGroupNameAndLogDays()
		{
			VirtualMachineService service = ServiceTests.Service();
			string group = service.GetGroupName(), days = service.GetLogDeleteDay(), name = "VMG" + ServiceTests.Unique;
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("systemSet.aspx");
				Assert.Equal(group, Field(browser, "c_userGroup"));
				Assert.Equal(days, Field(browser, "c_logdays"));
				// Saving the group also renames its G line in accounts.txt.
				Post(browser, "c_userGroup", name, "Button4", "保存");
				Assert.Contains("showOk.aspx", browser.Url);
				Assert.Equal(name, service.GetGroupName());
				Assert.Contains("G\t" + name + "\t", File.ReadAllText(ServiceTests.Run("accounts/accounts.txt")));

				browser.Get("systemSet.aspx");
				// Button2 (重置, reset) drops the typed group and shows the saved name again.
				Post(browser, "c_userGroup", "typed", "c_logdays", "7", "Button2", "重置");
				Assert.Equal(name, Field(browser, "c_userGroup"));
				// Button5 resets the log days to the saved value, ignoring the posted 7. Button6
				// below saves the posted 45.
				Post(browser, "c_logdays", "7", "Button5", "重置");
				Assert.Equal(days, Field(browser, "c_logdays"));
				Post(browser, "c_logdays", "45", "Button6", "保存");
				Assert.Contains("showOk.aspx", browser.Url);
				Assert.Equal("45", service.GetLogDeleteDay());
			}
			finally
			{
				service.SetGroupName(group);
				service.SetLogDeleteDay(days);
			}
		}

		[Fact]
		public void WebSettingsPageSavesAndResetsScripts()
		{
			VirtualMachineService service = ServiceTests.Service();
			string path = service.GetWebFilePath();
			// GetIndex, GetScripts and GetDefaultScripts each hold six entries, as the comparisons
			// below show.
			string[] index = service.GetIndex(), scripts = service.GetScripts(), defaults = service.GetDefaultScripts();
			try
			{
				Browser browser = Browser.Admin();
				browser.Get("vcManage.aspx");
				Assert.Equal(path, Field(browser, "c_websrc"));
				Assert.Equal(index[0], Field(browser, "c_htmldoc"));
				Assert.Equal(scripts[2], Field(browser, "c_cgi"));
				// Post sends every text field as shown, plus these. c_phpdoc sets index entry 3,
				// c_undown sets script entry 0 and c_php sets script entry 3.
				Assert.Contains("保存成功", Post(browser, "c_websrc", ServiceTests.Run("www" + ServiceTests.Unique), "c_phpdoc", "home.php", "c_undown", ".mdb,x", "c_php", ".php,y", "Button1", "保存"));
				Assert.Equal(ServiceTests.Run("www" + ServiceTests.Unique), service.GetWebFilePath());
				Assert.Equal(new[] { index[0], index[1], index[2], "home.php", index[4], index[5] }, service.GetIndex());
				// Script entries 1, 4 and 5 are expected to equal the defaults, and entry 2 keeps
				// the value shown in c_cgi.
				Assert.Equal(new[] { ".mdb,x", defaults[1], scripts[2], ".php,y", defaults[4], defaults[5] }, service.GetScripts());
				Assert.Equal(".php,y", Field(browser, "c_php"));

				// 恢复默认脚本 (restore default scripts) only refills the fields. The service keeps the
				// saved .mdb,x until Button1 saves again.
				Post(browser, "Button3", "恢复默认脚本");
				Assert.Equal(defaults[0], Field(browser, "c_undown"));
				Assert.Equal(defaults[3], Field(browser, "c_php"));
				Assert.Equal(".mdb,x", service.GetScripts()[0]);
				Post(browser, "Button1", "保存");
				Assert.Equal(defaults, service.GetScripts());
			}
			finally
			{
				service.SetWebFilePath(path);
				service.SetIndex(index);
				service.SetScripts(scripts);
			}
		}

		[Fact]
		public void PlaceholderPagesNeedASession()
		{
			// A Browser without the seeded session gets the login-timeout message (登录超时) on these
			// pages.
			Assert.Contains("登录超时", new Browser("admin").Get("iisResume.aspx"));
			Assert.Contains("登录超时", new Browser("admin").Get("ftp.aspx"));
			Browser browser = Browser.Admin();
			Assert.DoesNotContain("登录超时", browser.Get("iisResume.aspx"));
			Assert.DoesNotContain("登录超时", browser.Get("ftp.aspx"));
		}
	}
}
