/*
 * Shows an error message taken from the query string and sets up a back button. A numeric goback
 * steps back that many history entries. Any other goback is used as a local URL. If IsLocalUrl
 * rejects the URL, the button goes back one entry.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_showError : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // The message is HTML-encoded before it is put into the label. A missing message parameter
        // makes ToString throw.
        Label1.Text = HttpUtility.HtmlEncode(Request.QueryString["message"].ToString());
        goback();
    }
    public void goback()
    {
        
        int go;
        // A missing goback parameter makes ToString throw. A numeric value steps back: goback=2
        // gives history.go(-2).
        if (int.TryParse(Request.QueryString["goback"].ToString(), out go))
        {
            if (go == 0)
            {
                // Zero is changed to 1, because history.go(0) would only reload this page.
                go = 1;
            }
            Button1.OnClientClick = "javascript: history.go(-" + go + ");return false; ";
        }
        else
        {
            string target = Request.QueryString["goback"].ToString();
            if (IsLocalUrl(target))
            {
                // The target is placed inside a single-quoted script string in an attribute, so it
                // is escaped with JsEncode first.
                Button1.OnClientClick = "javascript: location.href='" + JsEncode(target) + "' ;return false; ";
            }
            else
            {
                Button1.OnClientClick = "javascript: history.go(-1);return false; ";
            }
        }
    }

    /// <summary>
    /// A colon before the first /, ? or # marks a scheme such as javascript: or http:, and a
    /// leading // or \\ (in either mix) names another host, so such targets fall back to
    /// history.go(-1).
    /// </summary>
    private static bool IsLocalUrl(string url)
    {
        if (url.Length > 1 && (url[0] == '/' || url[0] == '\\') && (url[1] == '/' || url[1] == '\\')) return false;
        foreach (char c in url)
        {
            if (c == ':') return false;
            if (c == '/' || c == '?' || c == '#') break;
        }
        return true;
    }

    private static string JsEncode(string s)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in s)
        {
            if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
            {
                sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
