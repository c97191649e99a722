/*
 * Fills the side panel with the logged-in operator's name, last login IP and last login date.
 * These come from the service's user table, matched on the session uid. The link button logs the
 * operator out.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class left : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        DataTable users = vmService.GetUsers().Tables[0];
        // The filter is built from the session uid as a number. When no row matches, the three
        // labels stay as the markup sets them.
        DataRow[] rows = users.Select("mid=" + Session["uid"]);
        if (rows.Length > 0)
        {
            string lastip = rows[0]["lastloginip"].ToString();
            string lastdate = rows[0]["lastloginDate"].ToString();
            Label1.Text = lastdate;
            Label2.Text = lastip;
            Label3.Text = Session["username"].ToString();
        }

    }
    protected void LinkButton1_Click(object sender, EventArgs e)
    {
        // Clearing the session makes the login guard on every other page redirect to login.htm.
        Session.Clear();
        Response.Write("<script language='javascript'>top.window.location.href='login.htm';</script>");
        Response.End();
    }
}
