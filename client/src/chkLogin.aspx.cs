/*
 * Validates a client's login form and, on success, records the account in Session for either a
 * database account or an FTP site. Page_Load picks databaseLogin or ftpLogin by h_type. Each of
 * those asks the remote service for matching rows and stores the account keys that later pages
 * read.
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
public partial class client_chkLogin : System.Web.UI.Page
{
    /// <summary>
    /// Proxy for the remote service that performs the credential check.
    /// </summary>
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        string loginname = Request.Form["loginname"] ?? "";
        string password = Request.Form["password"] ?? "";
        string h_type = Request.Form["h_type"] ?? "";
        // Missing fields send the browser back one page, and Response.End stops the request, so
        // none of the branches below run.
        if (loginname == "" || password == "" || h_type == "")
        {
            Response.Write("<script language='javascript'>history.go(-1)</script>");
            Response.End();
        }
        // Any h_type other than these two falls through, and the page renders with no redirect or
        // alert.
        if (h_type == "database")
        {
            if (databaseLogin(loginname, password))
            {
                Response.Redirect("database.aspx");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('登录失败!');history.go(-1);</script>");
                Response.End();
            }
        }
        else if (h_type == "ftp")
        {
            if (ftpLogin(loginname, password))
            {
                Response.Redirect("vcBase.aspx");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('登录失败!');history.go(-1);</script>");
                Response.End();
            }
        }
    }

    /// <summary>
    /// Returns true only when the first table holds exactly one row; zero or several rows both
    /// fail. Stores dbname and dbid, which database.aspx reads on every request.
    /// </summary>
    public bool databaseLogin(string username,string password)
    {
        DataSet dsClientDBinfo = vmService.ClientDBLogin(username,password);
        if (dsClientDBinfo != null)
        {
           //Check for records
            DataView dvClientDbInfo = dsClientDBinfo.Tables[0].DefaultView;
           if (dvClientDbInfo.Count == 1)
           {
               Session["dbname"] = dvClientDbInfo[0]["dbname"].ToString();
               Session["dbid"] = dvClientDbInfo[0]["dbid"].ToString();               
               return true;
           }
           else {
               return false;
           }
        }else{
            return false;
        }
    }
    /// <summary>
    /// Follows the same one-row rule as databaseLogin. Stores sname and sid, which vcBase.aspx and
    /// vcMain.aspx rely on.
    /// </summary>
    public bool ftpLogin(string username, string password)
    {
        DataSet dsClientSiteLogin = vmService.ClientSiteLogin(username, password);
        if (dsClientSiteLogin != null)
        {
            //Check for records
            DataView dvClientSiteInfo = dsClientSiteLogin.Tables[0].DefaultView;
            if (dvClientSiteInfo.Count == 1)
            {
                Session["sname"] = dvClientSiteInfo[0]["sname"].ToString();
                Session["sid"] = dvClientSiteInfo[0]["sid"].ToString();
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
}
