/*
 * Edits two service settings: the user group name and the number of days logs are kept. bindForm
 * loads both on first view. Button2 and Button5 each reload one value from the service. Button4
 * and Button6 each save one value and redirect to the success or error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class systemSet : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"]==null || Session["username"].ToString()=="")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // Loading only when the request is not a postback keeps values the user has typed.
        if (!IsPostBack)
        {
            bindForm();
        }
    }
    public void bindForm()
    {
        c_userGroup.Value = vmService.GetGroupName();

        c_logdays.Value = vmService.GetLogDeleteDay();

    }
    protected void Button2_ServerClick(object sender, EventArgs e)
    {
        c_userGroup.Value = vmService.GetGroupName();
    }
    protected void Button6_Click(object sender, EventArgs e)
    {
        string days = c_logdays.Value;
        // An empty box makes no call, and the page just posts back unchanged.
        if (days != "")
        {
            if (vmService.SetLogDeleteDay(days))
            {
                Response.Redirect("showOk.aspx?message=" + Server.UrlEncode("修改日志保留天数成功!") + "&goback=1");
            }
            else
            {
                Response.Redirect("showError.aspx?message=" + Server.UrlEncode("修改日志保留天数失败!") + "&goback=1");
            }
        }

    }
    protected void Button5_Click(object sender, EventArgs e)
    {
        c_logdays.Value = vmService.GetLogDeleteDay();
    }
    protected void Button4_ServerClick(object sender, EventArgs e)
    {
        string groupName = c_userGroup.Value;
        // The same rule applies here as for log days: an empty group name is never sent to the
        // service.
        if (groupName != "")
        {
            if (vmService.SetGroupName(groupName))
            {
                Response.Redirect("showOk.aspx?message="+Server.UrlEncode("修改用户组成功!")+"&goback=1");
            }
            else
            {
                Response.Redirect("showError.aspx?message="+Server.UrlEncode("修改用户组失败!")+"&goback=1");
            }
        }
    }
}
