/*
 * Handles the add-user form after the session check. Submit1_ServerClick reads the fields and
 * validates name, login and password. When all checks pass it calls CreateUser with today's date,
 * the client IP and the creating administrator's uid from the session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_createUser : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"]==null || Session["username"].ToString()=="")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string rName=c_Rname.Value;
        string mName = c_Mname.Value;
        string mPassword = c_Mpassword.Value;
        string mPassword2 = c_Mpassword2.Value;
        string phone = c_Phone.Value;
        string email = c_Email.Value;
        string address = c_Address.Value;
        string remark = c_Remark.Value;
        string ip = Request.UserHostAddress.ToString();
        string date = DateTime.Now.ToShortDateString();
        string uid = Session["uid"].ToString();
        bool addflag=true;
        // A blank phone, email or address is sent as a single space rather than an empty string.
        if (phone.Length == 0)
        {
            phone = " ";
        }
        if (email.Length == 0)
        {
            email = " ";
        }
        if (address.Length == 0)
        {
            address = " ";
        }
        // Labels keep their text across postbacks, so old messages are cleared before the checks
        // run.
        Label1.Text = "";
        Label2.Text = "";
        Label3.Text = "";
        // Each check only clears addflag and never returns early, so every failing field gets its
        // message in one round trip.
        if (rName.Length == 0)
        {
            Label1.Text = "姓名不能为空!";
            addflag = false;
        }
        if (mName.Length == 0)
        {
            Label2.Text = "用户名不能为空!";
            addflag = false;
        }
        if (mPassword != mPassword2 || mPassword.Length==0)
        {
            Label3.Text = "密码为空或两次输入不一致!";
            addflag = false;
        }
        if (addflag)
        {
            // mPassword2 equals mPassword here because a mismatch was rejected above.
            if (vmService.CreateUser(rName, mName, mPassword2, phone, email, address, date, ip, remark, uid))
            {
                // On success the page reloads itself so the form starts empty. On failure it only
                // shows an alert and keeps the entered values.
                Response.Write("<script language='javascript'>alert('创建用户成功!');location.href='createUser.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('创建用户失败!');</script>");
            }
        }
    }
}
