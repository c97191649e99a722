/*
 * Edits one database record from the remote service, chosen by dbid from the query string. The
 * first load fills the form from the matching row. The save handler validates the fields and sends
 * them to ChangeDBInfo. A hidden field keeps the stop date read at load time so "never expires"
 * can send a date back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class updateDataBase : System.Web.UI.Page
{
    /// <summary>
    /// 管理操作对象
    /// </summary>
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    /// <summary>
    /// 数据库ID号
    /// </summary>
    private string dbid;
	/// <summary>
	/// 页载入
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Convert.ToInt32 turns a missing dbid into 0 and throws on text that is not numeric. So
        // dbid is always an integer string, and the Select below gets a plain number.
        dbid = Convert.ToInt32((Request.QueryString["dbid"])).ToString();
        //权限验证	   
        if (Session["username"] == null || Session["username"].ToString() == "" || dbid == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        if (!IsPostBack)
        {
            bindForm();
        }
    }
	/// <summary>
	/// 绑定表单元素
	/// </summary>
    public void bindForm()
    {
        DataTable dt = vmService.GetDataBase().Tables[0];
        // The filter is "dbid=<n>". No match sends the user to the error page.
        DataRow[] dr = dt.Select("dbid=" + dbid);
        if (dr.Length <= 0)
        {
            Response.Redirect("showError.aspx?message=找不到记录&goback=-2");
            Response.End();
            return;
        }

        c_dbname.Value = dr[0]["dbname"].ToString();
        c_Password1.Value = dr[0]["dbpassword"].ToString();
        c_size.Value = dr[0]["dbsize"].ToString();

        // Equal creation and stop dates mean the database never expires: the checkbox is set and
        // the stop-date box stays blank.
        if (dr[0]["createdate"].ToString() == dr[0]["stopdate"].ToString())
        {
            c_nodate.Checked = true;
        }
        else
        {
            c_stopdate.Value = dr[0]["stopdate"].ToString();
        }
        c_remark.Value = dr[0]["remark"].ToString();
        // Stores the loaded stop date for use when never-expires is checked on save.
        HiddenField1.Value = dr[0]["stopdate"].ToString();
        c_state.Value = dr[0]["DBState"].ToString();
    }
	/// <summary>
	/// 修改目标
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string dbname = c_dbname.Value;//数据库名
        string size = c_size.Value;//最大空间
        string dbpassword = c_Password1.Value;//密码
        string remark = c_remark.Value;//描述
        string stopdate = c_stopdate.Value;//终止使用
        bool nodate = c_nodate.Checked;//永不过期
        string state = c_state.Value;//状态


        //验证表单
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

        if (dbpassword == "")
        {
            Response.Write("<script language='javascript'>alert('数据库密码不能为空!');history.go(-1);</script>");
            Response.End();
        }

        if (stopdate == "" && nodate == false)
        {
            Response.Write("<script language='javascript'>alert('数据库到期时间不能为空!');history.go(-1);</script>");
            Response.End();
        }

        // When never-expires is checked, stopdate is taken from the hidden field, which holds the
        // stop date read at load time, whatever the text box contains.
        if (nodate)
        {
            stopdate = HiddenField1.Value;
        }

        string message = "";
        // The session uid identifies the operator. On failure the service puts its reason in
        // message, which is URL-encoded into the error link.
        if (vmService.ChangeDBInfo(dbid, dbname, dbpassword, stopdate, size, "", remark, state, Session["uid"].ToString(), ref message))
        {
            Response.Redirect("showOk.aspx?message=修改数据库成功!&goback=databaseManage.aspx");
        }
        else
        {
            Response.Redirect("showError.aspx?message=修改数据库失败!" + Server.UrlEncode(message) + "&goback=2");
        }

    }
}
