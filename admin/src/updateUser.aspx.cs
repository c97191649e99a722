/*
 * Edits one user account. On the first load, the user is looked up by the mid query parameter in
 * the service's user table and the form is filled, including last login data. A bad or unknown mid
 * redirects to showError. On submit, the fields are checked and ChangeUserInfo is called with the
 * id from the hidden c_mid field. The result leads to showOk, which goes back to userManage at the
 * same page index, or to showError.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class admin_updateUser : System.Web.UI.Page
{
    WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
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
    public void bindForm()
    {
        int mid = 0;
        // Response.Redirect ends the request, so the code below runs only for a positive integer
        // mid.
        if (!int.TryParse(Request.QueryString["mid"], out mid))
        {
            Response.Redirect("showError.aspx?message=不是整型&goback=1");
        }
        if (mid <= 0)
        {
            Response.Redirect("showError.aspx?message=找不到记录&goback=1");
        }
        DataTable dataTable = vmService.GetUsers().Tables[0];

        // The mid is an int at this point, so the filter text holds only digits and a sign.
        DataRow[] rows = dataTable.Select("mid=" + mid);
        if (rows.Length == 0)
        {
            Response.Redirect("showError.aspx?message=找不到记录&goback=1");
            // Without this return the code would index an empty array. The redirect already ends
            // the request, so the return only makes that clear.
            return;
        }

        c_Address.Value = rows[0]["address"].ToString();
        c_Email.Value = rows[0]["email"].ToString();
        c_Mname.Value = rows[0]["Mname"].ToString();
        c_Phone.Value = rows[0]["phone"].ToString();
        c_Remark.Value = rows[0]["remark"].ToString();
        c_Rname.Value = rows[0]["rname"].ToString();
        // The id is kept in a hidden field, because the submit postback reads it from there and
        // not from the query string.
        c_mid.Value = mid.ToString();
        Label4.Text = rows[0]["LastLoginIP"].ToString();
        Label4.Text += " [最后登录时间:" + rows[0]["LastLoginDate"].ToString()+"]";
        Label4.Text += " [登录次数:" + rows[0]["logintimes"].ToString() + "次]";
    }
    protected void Submit1_ServerClick(object sender, EventArgs e)
    {
        string c_Rname = this.c_Rname.Value; ;
        string c_Mname = this.c_Mname.Value;
        string c_Mpassword = this.c_Mpassword.Value;
        string c_Mpassword2 = this.c_Mpassword2.Value;
        string c_Phone = this.c_Phone.Value;
        string c_Email = this.c_Email.Value;
        string c_Address = this.c_Address.Value;
        string c_Remark = this.c_Remark.Value;

        string c_operator = Session["uid"].ToString();
        // The id comes from the hidden field that bindForm filled.
        string id = c_mid.Value.ToString();

        bool isok = true;
        // Empty phone, email and address values are sent as a single space.
        if (c_Phone.Length == 0)
        { c_Phone = " "; }
        if (c_Email.Length == 0)
        { c_Email = " "; }
        if (c_Address.Length == 0)
        { c_Address = " "; }
        // The labels are cleared first, so only the errors from this submit are shown.
        Label1.Text = "";
        Label2.Text = "";
        Label3.Text = "";

        if (c_Rname.Length == 0)
        {
            Label1.Text = "姓名不能为空!";
            isok = false;
        }
        if (c_Mname.Length == 0)
        {
            Label2.Text = "用户名不能为空!";
            isok = false;
        }
        // Only a mismatch fails this check. Two empty boxes are equal and pass.
        if (c_Mpassword != c_Mpassword2)
        {
            Label3.Text = "密码为空或两次输入不一致!";
            isok = false;
        }
        if (isok)
        {
            // The operator's id from the session is passed along (a missing uid has already thrown above).
            if (vmService.ChangeUserInfo(id, c_Rname, c_Mname, c_Mpassword2, c_Phone, c_Email, c_Address, c_Remark,Session["uid"].ToString()))
            {
                // [!] stands in for & inside the goback value, since a bare & would end that
                // parameter. showOk turns it back into &. A missing pageIndex parameter gives an
                // empty one.
                Response.Redirect("showOk.aspx?message=修改用户成功!&goback=userManage.aspx?[!]pageIndex=" + Request.QueryString["pageIndex"]);
            }
            else
            {
                // goback=1 returns to the form with the values that were entered.
                Response.Redirect("showError.aspx?message=修改用户失败!&goback=1");
            }
        }
    }
}
