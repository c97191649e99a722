/*
 * Lists the entries whose kind is 数据库日志 from the service log, newest first, in a paged GridView.
 * searchLog turns the date boxes and the user box into extra DataView RowFilter clauses. It keeps
 * them in the sqlstr field and then rebinds through getLogList. Paging and the search button both
 * go through searchLog, so each page change reads the boxes again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


public partial class admin_databaseLog : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();

    /// <summary>
    /// A page instance lives for one request, so this starts empty on each request and searchLog
    /// builds it up from nothing.
    /// </summary>
    string sqlstr = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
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
            //利用下面的语句，可以实现鼠标停留在GridView的行上时，颜色会发生变化
            e.Row.Attributes.Add("onmouseover", "javascript: this.className='tdbg5';");
            e.Row.Attributes.Add("onmouseout", "javascript: this.className='tdbg';");
        }
    }
    public void getLogList(string sqlstr)
    {
        // The whole log is fetched and filtered in memory. The extra clauses each begin with
        // "and", so they join the fixed kind filter.
        DataView dv = vmService.GetLog().Tables[0].DefaultView;
        dv.RowFilter = "LKind='数据库日志' " + sqlstr;

        dv.Sort = "ltime desc ";
        GridView1.DataSource = dv;
        GridView1.DataBind();
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The filter is not kept between requests, so the new page is found by running the search
        // again from the current form values.
        searchLog(e.NewPageIndex);
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        searchLog(0);
    }

    public void searchLog(int pageIndex)
    {
        string f = date_f.Text;
        string t = date_t.Text;

        string username = this.username.Text;

        DateTime fdate = new DateTime();

        DateTime tdate = new DateTime();
        // A failed parse leaves the value equal to new DateTime(), which is what emptyTime
        // compares against, so an unreadable box counts as blank.
        DateTime.TryParse(f.Trim(), out fdate);
        DateTime.TryParse(t.Trim(), out tdate);

        DateTime emptyTime = new DateTime();

        if (fdate != emptyTime && tdate != emptyTime)
        {
            // When the from date is later than the to date, the two are swapped, so the range
            // always runs from the earlier day to the later one.
            if (fdate <= tdate)
            {
                // The upper bound adds 23:59:59, so entries from any time on the last day are
                // included.
                sqlstr = sqlstr + "and ltime >= '" + fdate.ToString("yyyy-M-d") + "' and ltime<= '" + tdate.ToString("yyyy-M-d") + " 23:59:59' ";
            }
            else
            {
                sqlstr = sqlstr + "and ltime >= '" + tdate.ToString("yyyy-M-d") + "' and ltime<= '" + fdate.ToString("yyyy-M-d") + " 23:59:59' ";
            }
        }
        else
        {
            if (fdate != emptyTime)
                sqlstr = sqlstr + "and ltime>='" + fdate.ToString("yyyy-M-d") + "' ";
            if (tdate != emptyTime)
                sqlstr = sqlstr + "and ltime<='" + tdate.ToString("yyyy-M-d") + " 23:59:59' ";
        }
        // Single quotes in the user name are doubled so that it stays inside the filter's string
        // literal.
        if (username.Trim().Length != 0)
        { sqlstr = sqlstr + " and mname ='" + username.Trim().Replace("'", "''") + "' "; }

        GridView1.PageIndex = pageIndex;
        getLogList(sqlstr);
    }
}
