/*
 * Edits the web server settings through the VirtualMachineService: the site file path, six default
 * documents and six script mappings. bindForm reads them into the form on the first load and again
 * after a save. Button1 saves all three. Button3 loads the service's default scripts into the form
 * without saving them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;

public partial class vcManage : System.Web.UI.Page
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
        string datapath = vmService.GetWebFilePath();
        // Both arrays are read by position, so the order must match the one Button1_Click writes.
        string[] index = vmService.GetIndex();
        string[] scripts = vmService.GetScripts();
        c_websrc.Value = datapath;
        // Arrays shorter than six leave the boxes as they are.
        if (index.Length >= 6)
        {
            c_htmldoc.Value = index[0];
            c_aspdoc.Value = index[1];
            c_cgidoc.Value = index[2];
            c_phpdoc.Value = index[3];
            c_asp1doc.Value = index[4];
            c_asp2doc.Value = index[5];
        }
        // Only positions 0, 2 and 3 are shown here. The asp, asp1 and asp2 boxes keep their posted
        // or markup values.
        if (scripts.Length >= 6)
        {
            c_undown.Value = scripts[0];
            c_cgi.Value = scripts[2];
            c_php.Value = scripts[3];
        }
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string wwwpath = c_websrc.Value;
        // Slots 0 to 5 go to the html, asp, cgi, php, asp1 and asp2 boxes in that order, the same
        // positions that bindForm reads back.
        string[] index = new string[6];
        string[] extend = new string[6];
        index[0] = c_htmldoc.Value;
        index[1] = c_aspdoc.Value;
        index[2] = c_cgidoc.Value;
        index[3] = c_phpdoc.Value;
        index[4] = c_asp1doc.Value;
        index[5] = c_asp2doc.Value;

        extend[0] = c_undown.Value;
        extend[1] = c_asp.Value;
        extend[2] = c_cgi.Value;

        extend[3] = c_php.Value;
        extend[4] = c_asp1.Value;
        extend[5] = c_asp2.Value;
        //判断程序是否运行正常
        if (vmService.SetWebFilePath(wwwpath) && vmService.SetIndex(index) && vmService.SetScripts(extend))
        {
            Response.Write("<script language='javascript'>alert('保存成功!');</script>");
        }
        else
        {
            Response.Write("<script language='javascript'>alert('保存过程有发生错误!');</script>");
        }
        // The form is rebound so that it shows what the service holds after the save.
        bindForm();
    }
    protected void Button3_Click(object sender, EventArgs e)
    {
        // The defaults fill only three of the boxes, and they are stored only when Button1 is
        // pressed.
        string[] extend = vmService.GetDefaultScripts();
        if (extend.Length >= 6)
        {
            c_undown.Value = extend[0];
            c_cgi.Value = extend[2];
            c_php.Value = extend[3];
        }
    }
}
