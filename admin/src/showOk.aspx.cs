/*
 * Shows a success message from the query string and sets up a back button in the same way as
 * showError. The difference is that a non-numeric goback first has [!] turned into &, so that the
 * target URL can carry more than one parameter.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_showOk : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // The message is HTML-encoded for the label. A missing message parameter makes ToString
        // throw.
        Label1.Text = HttpUtility.HtmlEncode(Request.QueryString["message"].ToString());
        goback();
    }
    public void goback()
    {
        
        int go;
        // A numeric goback steps back in history; for example, goback=3 gives history.go(-3).
        if (int.TryParse(Request.QueryString["goback"].ToString(), out go))
        {
            if (go == 0)
            {
                // A value of 0 becomes 1, so the button always leaves this page.
                go = 1;
            }
            Button1.OnClientClick = "javascript: history.go(-" + go + ");return false; ";
        }
        else
        {
            // The [!] to & replacement is what updateUser relies on.
            string target = Request.QueryString["goback"].ToString().Replace("[!]", "&");
            if (IsLocalUrl(target))
            {
                // The target is escaped with JsEncode because it sits inside a single-quoted
                // script string.
                Button1.OnClientClick = "javascript: location.href='" + JsEncode(target) + "' ;return false; ";
            }
            else
            {
                Button1.OnClientClick = "javascript: history.go(-1);return false; ";
            }
        }
    }

    /// <summary>
    /// This is the same rule as showError: a colon before the first /, ? or # rejects the target,
    /// and so does a leading // or \\ (another host).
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
