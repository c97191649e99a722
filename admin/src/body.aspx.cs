/*
 * Keeps this page behind the login session: when the session has no username, the reply is a
 * script that alerts the timeout and sends the top window to login.htm, and Response.End stops the
 * request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class body : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
    }
}
