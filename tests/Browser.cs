using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace VirtualMachine.Tests
{
	/// <summary>
	/// A browser for the WebForms sites: keeps cookies (the session), follows redirects, and posts
	/// forms back with their hidden fields (view state), as a user's browser does.
	/// </summary>
	internal class Browser
	{
		readonly CookieContainer cookies = new CookieContainer();
		readonly string site;

		public string Url;
		public string Html;

		public Browser(string site)
		{
			this.site = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("VM_PORT") ?? "8080") + "/" + site + "/";
		}

		/// <summary>An admin browser whose session is seeded behind the licence check.</summary>
		public static Browser Admin()
		{
			Browser browser = new Browser("admin");
			browser.Get("testSession.aspx?username=admin&uid=1");
			return browser;
		}

		public string Get(string page)
		{
			return Send(new Uri(new Uri(Url ?? site), page).ToString(), null);
		}

		/// <summary>Posts the form of the current page: its hidden fields, then the given fields.</summary>
		public string Submit(Dictionary<string, string> fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
			{
				string name = Attribute(m.Value, "name");
				if (name != null)
					form[name] = WebUtility.HtmlDecode(Attribute(m.Value, "value") ?? "");
			}
			foreach (KeyValuePair<string, string> field in fields)
				form[field.Key] = field.Value;
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value ?? ""));
			return Send(Url, body.ToString());
		}

		/// <summary>A __doPostBack of the current page (link buttons, grid commands, paging).</summary>
		public string PostBack(string target, string argument, Dictionary<string, string> fields = null)
		{
			Dictionary<string, string> form = fields ?? new Dictionary<string, string>();
			form["__EVENTTARGET"] = target;
			form["__EVENTARGUMENT"] = argument;
			return Submit(form);
		}

		static string Attribute(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value : null;
		}

		string Send(string url, string body)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.CookieContainer = cookies;
			if (body != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] data = Encoding.UTF8.GetBytes(body);
				using (Stream stream = request.GetRequestStream())
					stream.Write(data, 0, data.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				response = (HttpWebResponse)e.Response;
				if (response == null)
					throw;
			}
			using (response)
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				Url = response.ResponseUri.ToString();
				Html = reader.ReadToEnd();
			}
			return Html;
		}
	}
}
