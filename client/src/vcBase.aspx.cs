/*
 * Shows a logged-in client's FTP site and lets the client change its password, its sindex value
 * and its list of bound domains. bindInfo loads the site row into private fields on every request.
 * bindForm copies the row into the controls only on the first load, and each handler changes one
 * field before sending all of them back through ChangeIISSiteInfo. Domains are kept as one string
 * of ';'-separated entries of the form ip,80,domain; domainsHTML renders it as rows, and delDomain
 * and Button2 edit it.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Text;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class client_vcBase : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected string tdHTML = "";
    private string sname;
    private string sid;
    private string spassword;
    private string ssize;
    private string sconnects;
    private string sdomain;
    private string createdate;
    private string stopdate;
    private string script;
    private string BAnonymous;
    private string SState;
    private string Remark;
    private string sindex;
    private DataView dv = new DataView();
    protected void Page_Load(object sender, EventArgs e)
    {
      // Only sname is checked, though bindInfo also reads sid; ftpLogin sets both.
      if ( Session["sname"] == null || Session["sname"].ToString() == "" )
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        
        bindInfo();

        if (!IsPostBack)
        {
            // A delete link from a domain row arrives as a plain GET with delDomain in the query
            // string, so it is handled before the form is filled.
            if (Request.QueryString["delDomain"] != null)
            {
                delDomain(Request.QueryString["delDomain"]);
            }
            bindForm();
        }
    }
    
    public void bindInfo()
    {
        sid = Session["sid"].ToString();
        // The fields stay null unless exactly one row comes back.
        dv = vmService.GetClientSite(sid).Tables[0].DefaultView;
        if (dv.Count == 1)
        {
            sname = dv[0]["sname"].ToString();
            spassword = dv[0]["spassword"].ToString();
            ssize = dv[0]["ssize"].ToString();
            sconnects = dv[0]["sconnects"].ToString();
            sdomain = dv[0]["sdomain"].ToString();
            createdate = dv[0]["createdate"].ToString();
            stopdate = dv[0]["stopdate"].ToString();
            script = dv[0]["script"].ToString();
            BAnonymous = dv[0]["BAnonymous"].ToString();
            SState = dv[0]["sstate"].ToString();
            Remark = dv[0]["remark"].ToString();
            sindex = dv[0]["sindex"].ToString();
        }
    }
    
    public void bindForm()
    {
        l_ip.Text = vmService.GetIP();
        l_ftp.Text = Session["sname"].ToString();
        if (dv.Count == 1)
        {
            // Equal dates mean no expiry, so the unlimited text is shown.
            if (dv[0]["stopdate"].ToString() == dv[0]["createdate"].ToString())
            {
                l_stopdate.Text = "无限制";
            }
            else
            {
                l_stopdate.Text = dv[0]["stopdate"].ToString();
            }
            l_scripts.Text = dv[0]["script"].ToString();
            l_connects.Text = dv[0]["SConnects"].ToString();
            c_ftp.Text = Session["sname"].ToString();
            c_ip.Text = l_ip.Text;
            c_stopdate.Text = l_stopdate.Text;
            c_password.Value = dv[0]["SPassword"].ToString();
            c_ip2.Text = c_ip.Text;

            // Assigns the protected field the markup reads, not the local variable of the same
            // name inside domainsHTML.
            tdHTML = domainsHTML(dv[0]["SDomain"].ToString());

            c_sindex.Value = dv[0]["sindex"].ToString();
            
        }

    }

    public void delDomain(string domain)
    {
        string message = "";
        sdomain = string.Join(";", Array.ConvertAll(sdomain.Split(';'), d => d == vmService.GetIP() + ",80," + domain ? "" : d));
        if (vmService.ChangeIISSiteInfo(sid, sname, spassword, ssize, sconnects, sdomain, stopdate, script, BAnonymous, SState, sindex, Remark,"0", ref message))
        {
            // Both outcomes write a script that reloads the page, which then lists the domains as
            // the service now holds them.
            Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
            return;
        }
        Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
    }

    public string domainsHTML(string domains)
    {
        // Each non-empty entry must have at least three comma-separated fields, since the third is
        // read as the domain. Entries whose third field is empty are skipped and do not advance
        // the row number.
        if (domains != "")
        {
            string tdHTML = "";
            string[] entries = domains.Split(';');
            int n = 0;
            foreach (string entry in entries)
            {
                if (entry != "")
                {
                    string[] fields = entry.Split(',');
                    if (fields[2] != "")
                    {
                        n++;
                        // Encodes for each context the value is nested in, innermost first: URL
                        // encoding for the query string, JavaScript string encoding for the quoted
                        // literal, then HTML attribute encoding for the onclick value.
                        string domainLink = HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(fields[2])));
                        tdHTML += "<tr><td height='25' align='center' valign='middle' class=\"bgContent\" >域名" + n.ToString() + "：</td><td width=\"50%\" height=\"25\" align=\"left\" valign=\"middle\" class=\"bgContent\" >" + HttpUtility.HtmlEncode(fields[2]) + "</td><td width=\"26%\" align=\"left\" valign=\"middle\" class=\"bgContent\" ><input type=\"button\" name=\"Submit7\" value=\"删除\" onclick=\"javascript: location.href='vcBase.aspx?delDomain=" + domainLink + "';\"    /></td></tr>";
                    }
                }
                
            }
            return tdHTML;
        }
        else
        {
            return "";
        }

    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string sPassword = c_password.Value;
        if (sPassword != "")
        {
            string message = "";
            if (vmService.ChangeIISSiteInfo(sid, sname, sPassword, ssize, sconnects, sdomain, stopdate, script, BAnonymous, SState, sindex, Remark, "0", ref message))
            {
                Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
                return;
            }
            Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
        }
    }

    protected void Button2_ServerClick(object sender, EventArgs e)
    {
        string add_domain = c_add_domains.Value;
        // ';' separates the stored entries, so a domain may not hold it.
        if (add_domain != "" && add_domain.IndexOf(';') < 0)
        {

            StringBuilder domainStr = new StringBuilder();
            domainStr.Append(sdomain);
            domainStr.Append(";");
            domainStr.Append(c_ip.Text);
            domainStr.Append(",80,");
            domainStr.Append(add_domain);
            sdomain = domainStr.ToString();

            string message = "";
            if (vmService.ChangeIISSiteInfo(sid, sname, spassword, ssize, sconnects, sdomain, stopdate, script, BAnonymous, SState, sindex, Remark, "0", ref message))
            {
                Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
                return;
            }
            Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
        }
    }
    
    protected void Button3_ServerClick(object sender, EventArgs e)
    {
        string c_sindex_s = c_sindex.Value;
        if (c_sindex_s != "")
        {
            // Only sindex is replaced; an empty box leaves the site unchanged.
            sindex = c_sindex_s;
            string message = "";
            if (vmService.ChangeIISSiteInfo(sid, sname, spassword, ssize, sconnects, sdomain, stopdate, script, BAnonymous, SState, sindex, Remark, "0", ref message))
            {
                Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
                return;
            }
            Response.Write("<script language='javascript'>location.href='vcBase.aspx';</script>");
        }
    }
}
