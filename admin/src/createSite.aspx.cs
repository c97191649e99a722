/*
 * Collects the new-site form, validates it and sends a single CreateIISSite request to the remote
 * service. Domains are gathered beforehand with the add and remove buttons, which edit
 * DropDownList1 across postbacks. The create handler turns each list entry into an "ip,80,host"
 * binding and joins them with semicolons. Checked script types become two parallel strings: one of
 * service entries taken from GetIndex and one of script names. The service's return value picks
 * the success page or the error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_createSite : System.Web.UI.Page
{
    /// <summary>
    /// 管理业务对象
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
            // An empty or missing session name means the user is not logged in, so the top frame
            // is sent back to login.htm.
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }


    }
	/// <summary>
	/// 创建按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button1_ServerClick(object sender, System.EventArgs e)
    {
        string username = c_username.Value;//用户名
        string password1 = c_pass1.Value;//主机用户密码
        string size = c_size.Value;//最大空间
        string connects = c_connects.Value;//并发连接数
        string stopdate = c_stopdate.Value;//结束日期
        bool nodate = c_nodate.Checked;//永不过期
        string remark = c_remark.Value;//备注
        bool asp = c_asp.Checked;//asp解析
        bool cgi = c_cgi.Checked;//cgi解析
        bool php = c_php.Checked;//php解析
        bool asp1 = c_asp1.Checked;//asp.net1
        bool asp2 = c_asp2.Checked;//asp.net2
        bool allownoname = c_allownoname.Checked;//允许匿名登录
        bool runnow = c_runnow.Checked;//立即启动     
        bool ban = c_ban.Checked;//是否开启IP绑定

        string ip = vmService.GetIP();
        string domain = "";
        foreach (ListItem item in DropDownList1.Items)
        {
            domain = domain + ip + ",80," + item.Value + ";";
        }


        //验证表单
        if (username == "")
        {
            Response.Write("<script language='javascript'>alert('用户名不能为空!');history.go(-1);</script>");
            Response.End();
        }

        if (password1 == "")
        {
            Response.Write("<script language='javascript'>alert('密码不能为空!');history.go(-1);</script>");
            Response.End();
        }

        if (size == "")
        {
            Response.Write("<script language='javascript'>alert('空间大小不能为空!');history.go(-1);</script>");
            Response.End();
        }

        if (connects == "")
        {
            Response.Write("<script language='javascript'>alert('连接数不能为空!');history.go(-1);</script>");
            Response.End();
        }

        // A stop date is required only when "never expires" is unchecked.
        if (stopdate == "" && nodate == false)
        {
            Response.Write("<script language='javascript'>alert('停止日期不能为空!');history.go(-1);</script>");
            Response.End();
        }

        if (asp == false && php == false && cgi == false && asp1 == false && asp2 == false)
        {
            Response.Write("<script language='javascript'>alert('必需选择一种脚本!');history.go(-1);</script>");
            Response.End();
        }
        // domain is empty only when DropDownList1 has no items, because each item adds a non-empty
        // segment.
        if (domain == "")
        {
            Response.Write("<script language='javascript'>alert('未绑定域名,请至少绑定一个!');history.go(-1);</script>");
            Response.End();
        }
        else
        {
            // Removes the final ";" that the loop leaves.
            domain = domain.Substring(0, domain.Length - 1);
        }


        // The creation date uses the server culture's short date format.
        string startdate = DateTime.Now.ToShortDateString();//创建日期

        // A site that never expires is stored with its stop date equal to its start date.
        // siteManage reads that equality back as "never expires".
        if (nodate)
        {
            stopdate = startdate;
        }


        // res is read at indexes 0 to 5. Entry 0 is always included; 1 is for asp, 3 for php, 2
        // for cgi, 4 for asp.net1 and 5 for asp.net2. Every entry except asp.net2 is followed by a
        // comma. So with asp and php checked, services becomes "r0,r1,r3," and scripts becomes
        // "asp,php,".
        string[] res = vmService.GetIndex();
        string services = res[0] + ",";
        string scripts = "";//脚本类型
        if (asp)
        {
            services = services + res[1] + ",";
            scripts = scripts + "asp,";
        }

        if (php)
        {
            services = services + res[3] + ",";
            scripts = scripts + "php,";
        }

        if (cgi)
        {
            services = services + res[2] + ",";
            scripts = scripts + "cgi,";
        }

        if (asp1)
        {
            services = services + res[4] + ",";
            scripts = scripts + "asp.net1,";
        }
        if (asp2)
        {
            services = services + res[5];
            scripts = scripts + "asp.net2";
        }
        // With IP binding on, any trailing comma is trimmed before ",ban" is added, so "asp,php,"
        // becomes "asp,php,ban".
        if (ban)
        {
            scripts = scripts.TrimEnd(',') + ",ban";
        }

        // The anonymous-access and run-now choices are sent as the strings "1" or "0".
        string iusrstate = "0";
        string runstate = "0";
        if (allownoname)
        {
            iusrstate = "1";
        }

        if (runnow)
        {
            runstate = "1";
        }
        string message = "";
        // The session uid from login identifies the operator. On failure the service puts its
        // reason in message, which is URL-encoded into the error page link.
        if (vmService.CreateIISSite(Session["uid"].ToString(), username, password1, size, connects, domain, startdate, stopdate, scripts, iusrstate, runstate, services, remark, ref message))
        {

             Response.Redirect("showOk.aspx?message=创建站点成功&goback=siteManage.aspx");

        }
        else
        {
            Response.Redirect("showError.aspx?message=创建站点失败" + Server.UrlEncode(message) + "&goback=2");

        }
    }
	/// <summary>
	/// 添加按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button2_Click(object sender, EventArgs e)
    {
        // A blank box is ignored. A host that is already listed (matched on text) is not added
        // again, but the last item is selected and the box is cleared either way.
        if (c_domain.Text.Trim() != "")
        {
            String domain = c_domain.Text.Trim();
            Boolean exists = false;
            foreach (ListItem item in DropDownList1.Items)
            {
                if (item.Text == domain)
                {
                    exists = true;
                }
            }
            if (!exists)
            {
                ListItem m = new ListItem();
                m.Text = domain;
                m.Value = domain;
                DropDownList1.Items.Add(m);
            }
            DropDownList1.SelectedIndex = DropDownList1.Items.Count - 1;
            c_domain.Text = "";
        }

    }
	/// <summary>
	/// 下拉框改变
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Copies the chosen entry into the text box so the remove button can act on it.
        c_domain.Text = DropDownList1.SelectedValue;
    }
	/// <summary>
	/// 移除按钮
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected void Button3_Click(object sender, EventArgs e)
    {
        // Removes the first item whose text equals the trimmed box. Returning right after Remove
        // stops the foreach from continuing over a collection that has changed. The box is cleared
        // whether or not a match was found.
        if (c_domain.Text.Trim() != "")
        {
            String domain = c_domain.Text.Trim();
            foreach (ListItem item in DropDownList1.Items)
            {
                if (item.Text == domain)
                {
                    DropDownList1.Items.Remove(item);
                    c_domain.Text = "";
                    return;
                }
            }
            c_domain.Text = "";
        }
    }
}
