/*
 * Lists hosted sites from the remote service in a pageable grid, highest sid first, with row and
 * batch commands to stop, start, delete and edit. Filtering runs on a DataView over the full site
 * table. gosql holds the domain filter, which searchForm rebuilds from the search box on each
 * request. Every command ends by rebinding through searchForm so the list shows the change.
 * RowDataBound turns the raw run state and stop date into readable text and sets each row's action
 * button.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_siteManage : System.Web.UI.Page
{
    /// <summary>
    /// 管理操作业务对象
    /// </summary>
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    /// <summary>
    /// 数据库搜索条件
    /// </summary>
    private string gosql = "";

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
            // gosql is empty here, so the DataView gets no filter and the first load shows every
            // site.
            bindGrid(gosql);

           
        }
    }

	/// <summary>
	/// 绑定站点列表
	/// </summary>
	/// <param name="gosql"></param>
    public void bindGrid(string gosql)
    {
        DataView dv = vmService.GetIISSite().Tables[0].DefaultView;
        dv.RowFilter = gosql;
        dv.Sort = "sid desc ";
        GridView1.DataSource = dv;
        GridView1.DataBind();
         // The style lets long domain lists wrap inside their cells.
         GridView1.Attributes.Add("style", "word-break:break-all;word-wrap:break-word");
    }
	/// <summary>
	/// 行数据绑定
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onmouseover", "javascript: this.className='tdbg5';");
            e.Row.Attributes.Add("onmouseout", "javascript: this.className='tdbg';");

            // Cell 3 holds the run state as 0 or 1. The replacements turn "0" into "停止" (stopped,
            // red) and "1" into "运行" (running, green). Any text that is not exactly the stopped
            // value is colored green.
            TableCell c_RunState = e.Row.Cells[3];         
            c_RunState.Text = c_RunState.Text.Trim().Replace("0", "停止").Replace("1", "运行");
            if (c_RunState.Text == "停止")
            {
                c_RunState.ForeColor = System.Drawing.Color.Red;
            }
            else
            {
                c_RunState.ForeColor = System.Drawing.Color.Green;
            }

            // Cell 9 holds the action button. For a stopped site, its text and command switch to
            // start with a confirm prompt; a running site keeps the button as the markup defines
            // it.
            Button button1 = e.Row.Cells[9].FindControl("button1") as Button;

            if (c_RunState.Text == "停止")
            {
                button1.Text = "启动";
                button1.CommandName = "启动";
                button1.OnClientClick = "return confirm('确认要启动此站点吗？')";

            }
            // Equal stop and create dates in cells 7 and 6 mark a site that never expires, which
            // matches how createSite stores such sites.
            if (e.Row.Cells[7].Text == e.Row.Cells[6].Text)
            {
                e.Row.Cells[7].Text = "永不到期";
            }
        }


        if (e.Row.RowType == DataControlRowType.Header)
        {
            //在标题行上添加全选按钮(javascript)
            CheckBox checkBox1 = e.Row.FindControl("CheckBox1") as CheckBox;
            // The header checkbox calls the client-side SelectAll function with its own checked
            // state.
            checkBox1.Attributes.Add("onclick", "SelectAll(this.checked)");
        }

    }
	/// <summary>
	/// 行页索引改变
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Paging goes through searchForm so the domain filter stays in effect.
        this.searchForm(e.NewPageIndex);
    }
	/// <summary>
	/// 行命令
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // For stop, start and edit, CommandArgument is the sid. For delete it holds "sid|name",
        // which is split so both parts go to the service.
        string sid = e.CommandArgument.ToString();
        if (e.CommandName == "停止")
        {
            vmService.StopIISSite(sid, Session["uid"].ToString());
        }
        if (e.CommandName == "启动")
        {
            vmService.StartIISSite(sid, Session["uid"].ToString());
        }

        if (e.CommandName == "删除")
        {
            string[] s = sid.Split('|');
            sid = s[0];
            string sname = s[1];
            vmService.DeleteIISState(sid, sname, Session["uid"].ToString());
        }

        if (e.CommandName == "设置")
        {
            // Redirect leaves the page, so the rebind below runs only for the other commands.
            Response.Redirect("updateSite.aspx?sid=" + sid);
        }
        // Rebinds on the current page so the changed state shows.
        searchForm(GridView1.PageIndex);
    }
	/// <summary>
	/// search查询
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button4_Click(object sender, EventArgs e)
    {
        searchForm(0);
    }
	/// <summary>
	/// 查询表单
	/// </summary>
	/// <param name="pageIndex"></param>
    public void searchForm(int pageIndex)
    {
        String s_domain = searchDomain.Text;
        // Quotes are removed rather than escaped, so o'neil becomes oneil. A blank box leaves
        // gosql empty.
        if (s_domain != "") { s_domain = s_domain.Replace("'", ""); } //屏蔽单引号

        // like '%x%' matches any sdomain that contains x anywhere.
        if (s_domain != "") { gosql = "sdomain like '%" + s_domain + "%'"; }

        GridView1.PageIndex = pageIndex;
        bindGrid(gosql);
    }
	/// <summary>
	/// 批量删除
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button5_Click(object sender, EventArgs e)
    {
        // Batch actions go through the rows of the page currently shown and act only on checked
        // rows. Delete reads the sid from cell 1 and the name from cell 2.
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox Chk = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
            if (Chk.Checked == true)
            {
                string sid = GridView1.Rows[i].Cells[1].Text;
                string sname = GridView1.Rows[i].Cells[2].Text;
                vmService.DeleteIISState(sid, sname, Session["uid"].ToString());
            }
        }
        searchForm(GridView1.PageIndex);
    }
	/// <summary>
	/// 批量停止
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button6_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox Chk = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
            if (Chk.Checked == true)
            {
                string sname = GridView1.Rows[i].Cells[2].Text;
                // The batch form passes the name from cell 2 to the service.
                vmService.StopIISSite(sname, Session["uid"].ToString());
            }
        }
        searchForm(GridView1.PageIndex);
    }
	/// <summary>
	/// 批量运行
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button7_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox Chk = GridView1.Rows[i].FindControl("CheckBox1") as CheckBox;
            if (Chk.Checked == true)
            {
                string sname = GridView1.Rows[i].Cells[2].Text;
                // The batch form passes the name from cell 2 to the service, as in batch stop.
                vmService.StartIISSite(sname, Session["uid"].ToString());
            }
        }
        searchForm(GridView1.PageIndex);
    }
}
