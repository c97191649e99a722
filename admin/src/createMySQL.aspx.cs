/*
 * Lets a logged-in administrator create a MySQL database through the VirtualMachineService web
 * service. Page_Load checks the session and then runs chkMySQL on every request. chkMySQL locks
 * the form when MySQL is unreachable or its root password is empty. Button1_ServerClick validates
 * the fields, turns the no-expiry checkbox into a stop date equal to today, calls CreateDateBase
 * and redirects to the success or error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_createMySQL : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing or empty username means the session has expired. The script sends the whole
        // frameset to login.htm, and Response.End stops the rest of the page.
        if (Session["username"]==null || Session["username"].ToString()=="")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        chkMySQL();
    }
    public void chkMySQL()
    {
        if (!vmService.TestMySQL())
        {
            Button1.Disabled = true;
            c_dbname.Value = "MYSQL未启动或未完装!";
            c_dbname.Disabled = true;
        }
        // This case is reached only with MySQL running. An empty root password also blocks
        // creation, and the reason is shown in the database name field.
        if (vmService.TestMySQL() && vmService.GetRootPassword().Length == 0)
        {
            Button1.Disabled = true;
            c_dbname.Value = "MYSQL的root密码为空,不允许创建!";
            c_dbname.Disabled = true;
        }
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string dbname=c_dbname.Value;
        string size=c_size.Value;
        string password=c_Password1.Value;
        string remark=c_remark.Value;
        string endDate = c_stopdate.Value;
        bool noendDate = c_nodate.Checked;
        if (dbname == "")
        {
            Response.Write("<script language='javascript'>alert('数据库名不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (size == "")
        {
            Response.Write("<script language='javascript'>alert('数据库大小不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (password == "")
        {
            Response.Write("<script language='javascript'>alert('数据库密码不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (endDate == "" && !noendDate)
        {
            Response.Write("<script language='javascript'>alert('数据库到期时间不能为空!');history.go(-1);</script>");
            Response.End();
        }
        string date = DateTime.Now.ToShortDateString();
        // No expiry is stored as a stop date equal to the creation date. The site edit page reads
        // that same equality back as its no-date checkbox.
        if (noendDate)
        { 
            endDate = date; 
        }
        string message = "";
        if (vmService.CreateDateBase(Session["uid"].ToString(), dbname, password, "MYSQL", size, date, endDate, "", remark, ref message))
        {
            Response.Redirect("showOk.aspx?message="+Server.UrlEncode("创建数据库成功!")+"&goback="+Server.UrlEncode("databaseManage.aspx"));
        }
        else
        {
            // The service's message is appended to the failure text, and goback=2 is handed to the
            // error page.
            Response.Redirect("showError.aspx?message=" + Server.UrlEncode("创建数据库失败!") + Server.UrlEncode(message) +"&goback=2");
        }
    }
}
