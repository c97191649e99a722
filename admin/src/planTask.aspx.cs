/*
 * Shows and changes a scheduled task kept by the remote service: the plan time in Text1 and a run
 * state. bindForm reads both values on the first load. Button2's label shows the state read then,
 * and it decides which state a click asks the service for.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_planTask : System.Web.UI.Page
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
		Text1.Value=vmService.GetPlanTime();

		string planTimeState=vmService.GetPlanTimeState();
		// Only the exact string "Run" counts as running. Any other value gives the run label.
		if(planTimeState=="Run")
		{
		   Button2.Value="停止";
		}
		else
		{
		   Button2.Value="运行";
		}
	}
	/// <summary>
	/// 修改按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button1_ServerClick(object sender, System.EventArgs e)
	{
	   string planTime=Text1.Value;
	   // An empty time does nothing, and the page stays as posted.
	   if(planTime=="")
	   {
	      return;
	   }
	   // Saving a time also sets the state to "Run". Because of &&, the state is not set if saving
	   // the time fails, and either failure leads to the error page.
	   if(vmService.SetPlanTime(planTime) && vmService.SetPlanTimeState("Run"))
	   {
		   Response.Redirect("showOk.aspx?message=设置任务成功&goback=1");
	   }
	   else
	   {
		   Response.Redirect("showError.aspx?message=设置任务失败&goback=planTask.aspx");
	   }
	   	
	}
	/// <summary>
	/// 运行/停止 按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button2_ServerClick(object sender, System.EventArgs e)
	{
	  
	   string startState="Run";
	   // The label set by bindForm reflects the state: "停止" (stop) means the task is running, so
	   // the click asks for "Stop". Any other label asks for "Run".
	   if(Button2.Value=="停止")
	   {
		   startState="Stop";
		   
	   }

	   if(vmService.SetPlanTimeState(startState))
	   {
		   Response.Redirect("showOk.aspx?message=设置任务成功&goback=planTask.aspx");
	   }
	   else
	   {
		   Response.Redirect("showError.aspx?message=设置任务失败&goback=1");
	   }

	}
}
