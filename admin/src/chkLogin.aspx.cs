/*
 * Handles the admin login form post. It checks that both fields are filled, asks the remote
 * service whether the server passes its own check, and only then sends the credentials to it. On
 * success the name and the id returned by the service go into session, and the other admin pages
 * check that session before doing anything. Each failure writes an alert script that sends the
 * browser back to login.htm.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_chkLogin : System.Web.UI.Page
{   
	/// <summary>
	/// 管理操作对象
	/// </summary>
	WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
	/// <summary>
	/// 用户标识
	/// </summary>
    private string  uid="";
	/// <summary>
	/// 页载入
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        string username = Request.Form["username"];
        string password = Request.Form["password"];

        // A missing field and an empty field are treated the same. Response.End stops the request
        // here, so neither service call is made.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        {
            Response.Write("<script language='javascript'>alert('用户名或密码为空!');location.href='login.htm';</script>");
            Response.End();
            return;
        }

        // The server-side check runs first. If it fails, Login is never called and no credentials
        // leave this page.
        if (vmService.Authentication())
        {
            // The service fills uid through the ref parameter. It stays "" unless the call sets
            // it.
            if (chkAdmin(username, password, ref uid))
            {
                Response.Write("<script language='javascript'>alert('登录成功!');</script>");
                // Both session values are written before the redirect, so index.htm and the pages
                // it leads to find the user logged in.
                Session["userName"] = username;
                Session["uid"] = uid;
                Response.Redirect("index.htm");
                Response.End();

            }
            else
            {
                Response.Write("<script language='javascript'>alert('登录失败!请确认用户名和密码正确!');location.href='login.htm';</script>");
                Response.End();
                return;
            }
        }
        else
        {
            Response.Write("<script language='javascript'>alert('服务器端验证不通过!');location.href='login.htm';</script>");
            Response.End();
            return;
        }
       
    }

	/// <summary>
	/// 管理员登录验证
	/// </summary>
	/// <param name="userName"></param>
	/// <param name="passWord"></param>
	/// <param name="uid"></param>
	/// <returns></returns>
    public bool chkAdmin(string userName, string passWord,ref string uid)
    {
        //登录操作
        return vmService.Login(userName, passWord, ref uid);
    }
}
