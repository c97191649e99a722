/*
 * Lists admin users from the remote service in a pageable grid with delete and edit commands. The
 * edit command carries the current page index to updateUser.aspx. A pageindex query value present
 * on the first load restores that page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class userManage : System.Web.UI.Page
{
    /// <summary>
    /// 管理操作对象
    /// </summary>
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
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
            getUserList();

            // The grid is bound first, then PageIndex is set and the grid is bound again so the
            // requested page shows. Convert.ToInt32 throws on text that is not numeric.
            if (Request.QueryString["pageindex"] != null)
            {
                GridView1.PageIndex = Convert.ToInt32(Request.QueryString["pageindex"].ToString());
                GridView1.DataBind();
            }
        }
    }
	/// <summary>
	/// 绑定用户列表
	/// </summary>
    public void getUserList()
    {
        // The whole user table is bound, and the grid does the paging itself.
        DataTable dt = vmService.GetUsers().Tables[0];
        GridView1.DataSource = dt;
        GridView1.DataBind();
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
        }
    }
	/// <summary>
	/// 行命令
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // CommandArgument is the user id. Delete rebinds so the removed row disappears; edit
        // passes the id and the current page.
        string mid = e.CommandArgument.ToString();
        if (e.CommandName == "删除")
        {
            vmService.DeleteUser(mid, Session["uid"].ToString());
            this.getUserList();
        }
        if (e.CommandName == "设置")
        {
            Response.Redirect("updateUser.aspx?mid=" + mid + "&pageindex=" + GridView1.PageIndex.ToString());
        }
    }
	/// <summary>
	/// 页索引改变
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Sets the new index and then rebinds, because the grid holds no data source between
        // requests.
        GridView1.PageIndex = e.NewPageIndex;
        this.getUserList();
    }
}
