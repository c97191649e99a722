/*
 * Edits an existing IIS site chosen by the sid query-string value. On first load, bindForm finds
 * that site's row in the service's site table and fills the form, including a checkbox per script
 * type and a drop-down of bound host names. Button2 and Button3 add and remove host names in
 * DropDownList1, whose items persist across postbacks. Button1_ServerClick validates the form,
 * rebuilds the domain and script strings in the stored format and sends them to ChangeIISSiteInfo.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class admin_updateSite : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"]==null || Session["username"].ToString()=="")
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
        // A missing sid converts to 0 and a non-numeric one throws. A sid with no matching row
        // goes to the error page.
        int i = Convert.ToInt32(Request.QueryString["sid"]);
        DataTable dt = vmService.GetIISSite().Tables[0];
        DataRow[] dr = dt.Select("sid=" + i.ToString());
        if (dr.Length <= 0)
        {
            Response.Redirect("showError.aspx?message="+Server.UrlEncode("发生错误id")+"&goback=2");
            return;
        }
        //基本信息
        c_username.Value = dr[0]["sname"].ToString();
        c_pass1.Value = dr[0]["spassword"].ToString();
        c_size.Value = dr[0]["ssize"].ToString();
        c_connects.Value = dr[0]["SConnects"].ToString();
        c_remark.Value = dr[0]["remark"].ToString();
        // Checkboxes here are only set to true, so a value other than "1" leaves the control
        // unchanged.
        if (dr[0]["sstate"].ToString() == "1")
        {
            c_runnow.Checked = true;
        }
        if (dr[0]["BAnonymous"].ToString() == "1")
        {
            c_allownoname.Checked = true;
        }
        // Equal stop and creation dates mean no expiry, which is the same encoding the save writes
        // when c_nodate is checked.
        if (dr[0]["StopDate"].ToString() == dr[0]["CreateDate"].ToString())
        {
            c_nodate.Checked = true;
        }
        else
        {
            c_stopdate.Value = dr[0]["StopDate"].ToString();
        }
        //脚本
        string[] arr = dr[0]["script"].ToString().Split(',');
        // The script field is a comma-separated list of tokens, and unknown tokens are ignored.
        foreach (string script in arr)
        {
            switch (script)
            {
                case "asp":
                    c_asp.Checked = true;
                    break;
                case "php":
                    c_php.Checked = true;
                    break;
                case "cgi":
                    c_cgi.Checked = true;
                    break;
                case "asp.net1":
                    c_asp1.Checked = true;
                    break;
                case "asp.net2":
                    c_asp2.Checked = true;
                    break;
                case "ban":
                    c_ban.Checked = true;
                    break;
            }     
        }
        //域名
        string domains = dr[0]["SDomain"].ToString();
        // SDomain holds bindings separated by ';', each made of three comma-separated parts with
        // the host name last. Entries without exactly three parts are skipped.
        string[] arrSite = domains.Split(';');
        foreach (string s in arrSite)
        {
            string[] sArr = s.Split(',');
            if (sArr.Length == 3)
            {
                ListItem item=new ListItem();
                item.Value=sArr[2];
                item.Text=sArr[2];
                DropDownList1.Items.Add(item);
            }
        }
        //默认文档
        c_docs.Text = dr[0]["Sindex"].ToString();
    }
    protected void Button1_ServerClick(object sender, EventArgs e)
    {
        string username = c_username.Value;
        string pass1 = c_pass1.Value;
        string size = c_size.Value;
        string connects = c_connects.Value;
        string stopDate = c_stopdate.Value;
        bool nodate=c_nodate.Checked;
        string remark = c_remark.Value;
        bool runnow = c_runnow.Checked;
        bool asp = c_asp.Checked;
        bool cgi = c_cgi.Checked;
        bool php = c_php.Checked;
        bool asp1 = c_asp1.Checked;
        bool asp2 = c_asp2.Checked;
        bool allownoname = c_allownoname.Checked;
        bool ban = c_ban.Checked;
        //域名
        string myIp = vmService.GetIP();
        string domain = "";
        foreach (ListItem s in DropDownList1.Items)
        {
            domain += myIp + ",80," + s.Value + ";";
        }

        //检查
        if (username == "")
        {
            // Each failed check writes an alert that steps the browser back, and Response.End
            // stops the request. Later checks and the update never run.
            Response.Write("<script language='javascript'>alert('用户名不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (pass1 == "")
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
        if (stopDate == "" && !nodate)
        {
            Response.Write("<script language='javascript'>alert('停止日期不能为空!');history.go(-1);</script>");
            Response.End();
        }
        if (domain == "")
        {
            Response.Write("<script language='javascript'>alert('未绑定域名,请至少绑定一个!');history.go(-1);</script>");
            Response.End();
        }
        else
        {
            domain = domain.Substring(0,domain.Length-1);
        }
        // The ban option alone does not count as a script.
        if (!asp && !php && !cgi && !asp1 && !asp2)
        {
            Response.Write("<script language='javascript'>alert('必需选择一种脚本!');history.go(-1);</script>");
            Response.End();
        }
        //时间
        string cDate = DateTime.Now.ToShortDateString();
        if(nodate)
        {
            stopDate = cDate;
        }
        //索引
      vmService.GetIndex();
      

      //默认文档
      string docs = c_docs.Text;
      //脚本规则
      string ss = "";
      // These tokens match the ones bindForm parses. asp.net2 gets no trailing comma, and ban
      // trims any trailing comma before it is appended. So asp and php with ban give
      // "asp,php,ban", while asp and php alone give "asp,php," with the comma kept.
      if (asp) { ss += "asp,"; }
      if (php) { ss += "php,"; }
      if (cgi) { ss += "cgi,"; }
      if (asp1) { ss += "asp.net1,"; }
      if (asp2) { ss += "asp.net2"; }
      if (ban) { ss = ss.TrimEnd(',') + ",ban"; }
      //允许匿名
      string anonymous="0";
      string run = "0";
      // Flags are sent as the strings "1" or "0", the same values bindForm tests.
      if (allownoname) {anonymous="1";}
      if (runnow) { run = "1"; }

      string message = "";
      // sid is read from the query string again, so the postback needs it still present in the
      // URL.
      if (vmService.ChangeIISSiteInfo(Request.QueryString["sid"].ToString(), username, pass1, size,  connects, domain, stopDate, ss, anonymous, run, docs,   remark,   Session["uid"].ToString(), ref message))
        {
            Response.Redirect("showOk.aspx?message="+ Server.UrlEncode("修改站点成功")+"&goback="+Server.UrlEncode("siteManage.aspx"));
        }
        else
        {
            Response.Redirect("showError.aspx?message=" + Server.UrlEncode("修改站点失败" + message)+"&goback=1");
        }
    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        if (c_domain.Text.Trim() != "")
        {
            string domain = c_domain.Text.Trim();
            // Names are compared by trimmed text, so an existing name is not added twice. Either
            // way, the last item is then selected and the box is cleared.
            bool flag = false;
            foreach (ListItem item in DropDownList1.Items)
            {
                if (item.Text == domain)
                {
                    flag = true;
                }
            }
            if (flag == false)
            {
                ListItem item = new ListItem();
                item.Text = domain;
                item.Value = domain;
                DropDownList1.Items.Add(item);
            }
            DropDownList1.SelectedIndex = DropDownList1.Items.Count-1;
            c_domain.Text = "";
        }
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Putting the selected name in c_domain lets Button3 remove it.
        c_domain.Text = DropDownList1.SelectedValue;
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        if (c_domain.Text.Trim() != "")
        {
            string domain = c_domain.Text.Trim();
            // Only the first match is removed. Returning at once means the loop never continues
            // over the changed collection. A name that is not in the list just clears the box.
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
