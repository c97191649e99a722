/*
 * Edits the service's database settings: the database file path and the MSSQL sa and MySQL root
 * passwords. Each is sent to the VirtualMachineService together with the operator's session uid
 * where the call takes one. The first load fills the path box. Every load then disables a password
 * box and its button when that engine does not respond, and writes the reason into the box.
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
public partial class database : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // The path is bound only on the first load. Binding it again on a postback would overwrite
        // the posted value before Button1's handler reads it.
        if (!IsPostBack)
        {
            bindForm();
        }
        // This runs after binding on every request, so the disabled state and the message also
        // hold after a postback.
        chkSQL();
    }
    public void chkSQL()
    {
        if (!vmService.TestMsSQL())
        {
            c_sa.Disabled = true;
            Button2.Disabled = true;
            c_sa.Value = "MSSQL未启动或未安装!";
        }
        if (!vmService.TestMySQL())
        {
            c_root.Disabled = true;
            Button3.Disabled = true;
            c_root.Value = "MYSQL未启动或未安装!";
        }
    }
    public void bindForm()
    {
        string datapath = vmService.GetDBFilePath();

        c_sqlsrc.Value = datapath;

    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string datapath = c_sqlsrc.Value;
        // The result of SetDBFilePath is not checked, and no alert is written either way.
        vmService.SetDBFilePath(datapath); ;
    }
    protected void Button2_ServerClick(object sender, EventArgs e)
    {
        string pass = c_sa.Value;
        // The operator's uid is passed with the new password. The alert shows only the boolean
        // that the service returns.
        if (vmService.SetSaPassword(pass,Session["uid"].ToString()))
        {
            Response.Write("<script language='javascript'>alert('修改SA密码成功!');</script>");
        }
        else
        {
            Response.Write("<script language='javascript'>alert('修改SA密码失败!');</script>");
        }
    }
    protected void Button3_ServerClick(object sender, EventArgs e)
    {
        string pass = c_root.Value;
        if (vmService.SetRootPasword(pass,Session["uid"].ToString()))
        {
            Response.Write("<script language='javascript'>alert('修改Root密码成功!');</script>");
        }
        else
        {
            Response.Write("<script language='javascript'>alert('修改Root密码失败!');</script>");
        }
    }
}
