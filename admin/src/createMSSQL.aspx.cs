/*
 * Creates an MSSQL database through the VirtualMachineService. Every load first checks the server.
 * If MSSQL does not respond, or its sa password is empty, the submit button and the name box are
 * disabled and the box shows the reason. On submit, a missing required field writes an alert that
 * goes back one page and ends the request. Otherwise CreateDateBase is called with the session's
 * uid, and its result redirects to showOk or showError.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class admin_createMSSQL : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // This runs on postbacks too, so the button stays disabled for as long as the server check
        // fails.
        chkMSSQL();
    }
    public void chkMSSQL()
    {
        if (!vmService.TestMsSQL())
        {
            Button1.Disabled = true;
            c_dbname.Value = "MSSQL未启动或未完装!";
            c_dbname.Disabled = true;
        }
        // The sa password is read only when MSSQL responds. A non-empty password leaves the
        // controls as the markup sets them.
        if (vmService.TestMsSQL()&&vmService.GetSaPassword().Length == 0)
        {
            Button1.Disabled = true;
            c_dbname.Value = "MSSQL的sa密码为空,不允许创建!";
            c_dbname.Disabled = true;
        }
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string dbname = c_dbname.Value;
        string dbsize = c_size.Value;
        string password = c_Password1.Value;
        string remark = c_remark.Value;
        string stopdate = c_stopdate.Value;
        bool nodate = c_nodate.Checked;
        // Response.End stops the request at the first empty field, so only one alert is ever
        // shown.
        if (dbname == "")
        {
            Response.Write("<script language='javascript'>alert('数据库名不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (dbsize == "")
        {
            Response.Write("<script language='javascript'>alert('数据库大小不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (password == "")
        {
            Response.Write("<script language='javascript'>alert('数据库密码不能为空!');history.go(-1);</script>");
            Response.End();
        }
        // The end date may be blank only when the no-date box is checked.
        if (stopdate == "" && !nodate)
        {
            Response.Write("<script language='javascript'>alert('数据库到期时间不能为空!');history.go(-1);</script>");
            Response.End();
        }
        // The date comes from the server clock and is formatted with the server culture's short
        // date pattern.
        string createdate = DateTime.Now.ToShortDateString();
        // With no end date, the stop date is set to the creation date, so CreateDateBase always
        // gets a non-empty value.
        if (nodate)
        {
            stopdate = createdate;
        }
        string message = "";
        // When creation fails, the ref value is added to the error message, so it is URL-encoded
        // in the redirect.
        if (vmService.CreateDateBase(Session["uid"].ToString(), dbname, password, "MSSQL", dbsize, createdate, stopdate, "", remark, ref message))
        {
            Response.Redirect("showOk.aspx?message=创建数据库成功!&goback=databaseManage.aspx");
        }
        else
        {
            Response.Redirect("showError.aspx?message=创建数据库失败" + Server.UrlEncode(message) + "!&goback=2");
        }

    }
}
