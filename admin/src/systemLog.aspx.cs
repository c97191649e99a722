/*
 * Shows the system log in a paged grid, filtered by date range and user name. getLogList fetches
 * the whole log from the service and keeps only rows of the system-log kind that also meet any
 * extra clause. It sorts them newest first and binds GridView1. searchLog builds that extra clause
 * from the text boxes. Both the search button and page changes go through searchLog, so the filter
 * is rebuilt on every postback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_systemLog : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    /// <summary>
    /// This starts empty on each request because ASP.NET creates a new page instance per request.
    /// Every clause searchLog appends begins with and.
    /// </summary>
    string sqlstr = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"]==null || Session["username"].ToString()=="")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        if (!IsPostBack)
        {
            getLogList(sqlstr);
        }
    }
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onmouseover", "javascript: this.className='tdbg5';");
            e.Row.Attributes.Add("onmouseout", "javascript: this.className='tdbg';");
        }
    }
    public void getLogList(string sqlstr)
    {
        
        DataView dv = vmService.GetLog().Tables[0].DefaultView;
        // RowFilter takes a DataView filter expression applied in memory, not SQL sent to a
        // database.
        dv.RowFilter = "LKind='系统日志' " + sqlstr;
        dv.Sort = "ltime desc ";
        GridView1.DataSource = dv;
        GridView1.DataBind();
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        searchLog(e.NewPageIndex);
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        searchLog(0);
    }
    public void searchLog(int pageIndex)
    {
        string datestr_f = date_f.Text;
        string datestr_t = date_t.Text;
        string userstr = username.Text;
        DateTime df=new DateTime();
        DateTime dt=new DateTime();
        System.DateTime dc = new DateTime();
        DateTime.TryParse(datestr_f.Trim(),out df);
        DateTime.TryParse(datestr_t.Trim(),out dt);
        // A failed TryParse leaves the value at default(DateTime), so comparing with dc tells
        // which dates were entered.
        if (df != dc && dt != dc)
        {
            if (df <= dt)
            {
                // The later day's bound is extended to 23:59:59 so that whole day is included.
                // When the from date is after the to date, the else branch swaps the bounds.
                sqlstr = sqlstr + "and ltime >= '" + df.ToString("yyyy-M-d") + "' and ltime<= '" + dt.ToString("yyyy-M-d") + " 23:59:59' ";
            }
            else
            {
                sqlstr = sqlstr + "and ltime >= '" + dt.ToString("yyyy-M-d") + "' and ltime<= '" + df.ToString("yyyy-M-d") + " 23:59:59' ";
            }
        }
        else
        {
            if (df != dc)
            {
                sqlstr = sqlstr + "and ltime>='" + df.ToString("yyyy-M-d") + "' ";
            }
            if (dt != dc)
            {
                sqlstr = sqlstr + "and ltime<='" + dt.ToString("yyyy-M-d") + " 23:59:59' ";
            }
        }
        if (userstr.Trim().Length != 0)
        {
            
            // Single quotes are doubled so a name containing one stays inside the quoted literal.
            sqlstr = sqlstr + " and mname ='" + userstr.Trim().Replace("'", "''")+"' ";
        }
        GridView1.PageIndex = pageIndex;
        getLogList(sqlstr);
    }
}
