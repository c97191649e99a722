/*
 * Lets a logged-in admin back up the database through the remote service to a path shown in an
 * editable box, then redirects to a result page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_databaseBak : System.Web.UI.Page
{
    /// <summary>
    /// 业务操作对象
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

        // The default path is set only on the first load, so a path edited by the user survives
        // the postback. The format "yyyyMddhhmmss" gives an unpadded month and a 12-hour clock;
        // for example, month 3, day 5 at 14:07:09 gives "3", "05", "02", "07", "09" after the
        // year.
        if (!IsPostBack)
        {
            c_dbbak.Text = "D:\\DBBak" + DateTime.Now.ToString("yyyyMddhhmmss") + ".DBBak";
        }
    }
	/// <summary>
	/// 开始备份按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string filepath = c_dbbak.Text;
        // The path and the session uid are passed as entered. The service's bool result picks
        // showOk or showError.
        if (vmService.DBBackup(filepath, Session["uid"].ToString()))
        {
            Response.Redirect("showOk.aspx?message=备份成功&goback=1");
        }
        else
        {
            Response.Redirect("showError.aspx?message=备份失败&goback=1");
        }
    }
}
