/*
 * Shows a logged-in client's database account and lets the client change its password or switch
 * its state. bindInfo reloads the account from the remote service into page fields on every
 * request, postbacks included, because each button handler sends all of those fields back. Every
 * change ends with a redirect to this page, so the reloaded values are shown.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class client_database : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected string ip;
    protected string dbname;
    protected string dbpassword;
    protected string stopdate;
    protected string createdate;
    protected string dbstate;
    protected string dbtype;
    protected string dbsize;
    protected string dbid;
    protected DataView dv = new DataView();
    protected string stopStr;
    protected string DBFilePath;
    protected string remark;
    protected void Page_Load(object sender, EventArgs e)
    {
        // These Session keys are set by the database login. Without them, a script sends the top
        // window to the login page, and Response.End stops the request before bindInfo reads
        // Session.
        if (Session["dbname"] == null || Session["dbname"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        bindInfo();
        if (!IsPostBack)
        {
            // Runs only on the first load, so on a postback the values typed into the password
            // boxes reach the handlers instead of being overwritten.
            bindForm();
        }
    }
    protected void bindInfo()
    {
        ip = vmService.GetIP();
        dbname = Session["dbname"].ToString();
        dbid = Session["dbid"].ToString();
        DataSet dbinfo = vmService.GetClientDB(dbid);
        if (dbinfo == null)
        {
            Response.Redirect("login.htm");
            return;
        }
        dv = dbinfo.Tables[0].DefaultView;
        // The fields stay null unless exactly one row comes back.
        if (dv.Count == 1)
        {
            dbpassword = dv[0]["dbpassword"].ToString();
            stopdate = dv[0]["stopdate"].ToString();
            createdate = dv[0]["createdate"].ToString();
            dbsize = dv[0]["dbsize"].ToString();
            dbtype = dv[0]["dbtype"].ToString();
            dbstate = dv[0]["dbstate"].ToString();
            DBFilePath = dv[0]["DBFilePath"].ToString();
            remark = dv[0]["remark"].ToString();
            // Equal stop and create dates mark an account with no expiry, which is shown with the
            // unlimited text instead of a date.
            if (stopdate == createdate)
            {
                stopStr = "无限制";
            }
            else
            {
                stopStr = stopdate;
            }
        }
    }
    protected void bindForm()
    {
        c_password1.Value = dbpassword;
        c_password2.Value = dbpassword;
        // State "0" enables Button2, which stores "1", and state "1" enables Button1, which stores
        // "0", so only the switch to the other state is offered. Any other value leaves both
        // buttons as the markup declares them.
        if (dbstate == "0")
        {
            Button2.Disabled = false;
            Button1.Disabled = true;
        }
        if (dbstate == "1")
        {
            Button1.Disabled = false;
            Button2.Disabled = true;
        }
    }
    protected void Button3_ServerClick(object sender, EventArgs e)
    {
        string dbpasswordtemp = c_password1.Value;
        if(dbpasswordtemp!=""){
            string message="";
            // Sends every field bindInfo loaded, with only the password replaced; both outcomes
            // reload the page.
            if (vmService.ChangeDBInfo(dbid, dbname, dbpasswordtemp, stopdate, dbsize, DBFilePath, remark,dbstate, "0", ref message))
            {
                Response.Redirect("database.aspx");
            }
            else
            {
                Response.Redirect("database.aspx");
            }
        }
    }
    protected void Button2_ServerClick(object sender, EventArgs e)
    {
        string message = "";
        // Makes the same call with the state argument set to "1" and the stored password kept.
        if (vmService.ChangeDBInfo(dbid, dbname, dbpassword, stopdate, dbsize, DBFilePath, remark, "1", "0", ref message))
        {
            Response.Redirect("database.aspx");
        }
        else
        {
            Response.Redirect("database.aspx");
        }
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string message = "";
        if (vmService.ChangeDBInfo(dbid, dbname, dbpassword, stopdate, dbsize, DBFilePath, remark, "0", "0", ref message))
        {
            Response.Redirect("database.aspx");
        }
        else
        {
            Response.Redirect("database.aspx");
        }
    }

    protected void Button4_ServerClick(object sender, EventArgs e)
    {
        string message = "";
        // Reads the second password box, unlike Button3, which reads the first.
        string dbpasswordtemp = c_password2.Value;
        if (dbpasswordtemp != "")
        {
            if (vmService.ChangeDBInfo(dbid, dbname, dbpasswordtemp, stopdate, dbsize, DBFilePath, remark, dbstate, "0", ref message))
            {
                Response.Redirect("database.aspx");
            }
            else
            {
                Response.Redirect("database.aspx");
            }
        }
    }
}
