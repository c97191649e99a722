/*
 * Lists site log entries from the remote service in a pageable grid, newest first, with an
 * optional date range and an operator-name filter. Filtering happens in memory: the service
 * returns the whole log, and a DataView row filter narrows it to the site log kind plus whatever
 * searchLog appends. sqlstr starts empty for each page instance, so each search or page change
 * rebuilds the filter from the current form fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_siteLog : System.Web.UI.Page
{
    /// <summary>
    /// 管理操作对象
    /// </summary>
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    /// <summary>
    /// 数据库查询条件
    /// </summary>
    private string sqlstr = "";
	/// <summary>
	/// 页载入
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        //权限验证	   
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
	/// <summary>
	/// 行数据绑定
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Only data rows get the hover style swap; header and footer rows are skipped.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onmouseover", "javascript: this.className='tdbg5';");
            e.Row.Attributes.Add("onmouseout", "javascript: this.className='tdbg';");
        }
    }
	/// <summary>
	/// 绑定日志列表
	/// </summary>
	/// <param name="sqlstr"></param>
    public void getLogList(string sqlstr)
    {
         // The row filter always begins with the kind condition, so any appended text must start
         // with "and". The sort puts the latest ltime first.
         DataView dv=vmService.GetLog().Tables[0].DefaultView;
         dv.RowFilter = "LKind='站点日志' " + sqlstr;
         dv.Sort = "ltime desc ";
         GridView1.DataSource = dv;
         GridView1.DataBind();       
    }
	/// <summary>
	/// 页索引改变
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging goes through searchLog so the current filters are applied again to the new page.
        searchLog(e.NewPageIndex);
    }
	/// <summary>
	/// search按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button1_Click(object sender, EventArgs e)
    {
        searchLog(0);
    }
	/// <summary>
	/// 查询日志
	/// </summary>
	/// <param name="pageIndex"></param>
    public void searchLog(int pageIndex)
    {
        String d_f = date_f.Text;
        String d_t = date_t.Text;
        String manage = username.Text;
        DateTime dt_f = new DateTime();
        DateTime dt_t = new DateTime();
        // TryParse leaves MinValue when the text does not parse, so MinValue marks a bound that is
        // missing.
        DateTime.TryParse(d_f.Trim(), out dt_f);
        DateTime.TryParse(d_t.Trim(), out dt_t);
        if (dt_f != DateTime.MinValue && dt_t != DateTime.MinValue)
        {
            // With both dates given, they are accepted in either order. For example, day 10 as
            // "from" and day 1 as "to" becomes ltime from day 1 up to day 10 23:59:59, so the end
            // day counts in full.
            if (dt_f <= dt_t)
            {
                sqlstr = sqlstr + "and ltime >= '" + dt_f.ToString("yyyy-M-d") + "' and ltime<= '" + dt_t.ToString("yyyy-M-d") + " 23:59:59' ";
            }
            else
            {
                sqlstr = sqlstr + "and ltime >= '" + dt_t.ToString("yyyy-M-d") + "' and ltime<= '" + dt_f.ToString("yyyy-M-d") + " 23:59:59' ";
            }
        }
        else
        {
            // With only one bound given, only that side is applied. The upper bound still runs to
            // 23:59:59.
            if (dt_f != DateTime.MinValue)
            {
                sqlstr = sqlstr + "and ltime>='" + dt_f.ToString("yyyy-M-d") + "' ";
            }

            if (dt_t != DateTime.MinValue)
            {
                sqlstr = sqlstr + "and ltime<='" + dt_t.ToString("yyyy-M-d") + " 23:59:59' ";
            }
        }

        if (manage.Trim().Length != 0)
        {
            // Single quotes are doubled to fit the filter's string literal. The name is compared
            // exactly with mname.
            sqlstr = sqlstr + " and mname ='" + manage.Trim().Replace("'", "''") + "' ";
        }

        // The page index is set before rebinding so the grid shows the requested page.
        GridView1.PageIndex = pageIndex;
        this.getLogList(sqlstr);
    }
}
