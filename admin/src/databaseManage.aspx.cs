/*
 * Shows every database from the service in a GridView, newest dbid first, with start, stop, delete
 * and settings buttons. Page_Load tests the MSSQL and MySQL engines before any binding.
 * RowDataBound uses those results to disable the buttons of rows whose engine is down. RowCommand
 * reads dbid, account and type from the command argument, calls the matching service operation
 * with the operator's uid, and rebinds.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;

public partial class admin_databaseManage : System.Web.UI.Page
{
    private WebReference.VirtualMachineService vmService = new WebReference.VirtualMachineService();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["username"] == null || Session["username"].ToString() == "")
        {
            Response.Write("<script language='javascript'>alert('登录超时!请重新登录...');top.window.location.href='login.htm';</script>");
            Response.End();
        }
        // These must be set before bindForm, because RowDataBound reads them while the grid binds.
        // They are also set on postbacks, where RowCommand rebinds.
        mssql = vmService.TestMsSQL();
        mysql = vmService.TestMySQL();
        if (!IsPostBack)
        {
            bindForm();
        }
    }

    protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    public void bindForm()
    {
        DataView dv = vmService.GetDataBase().Tables[0].DefaultView;
        dv.Sort = "dbid desc";
        GridView1.DataSource = dv;
        GridView1.DataBind();

    }
    /// <summary>
    /// Both are false until Page_Load runs the engine tests.
    /// </summary>
    bool mssql = false;
    bool mysql = false;


    protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e) 
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // FindControl on the cell searches the whole row; a button missing from the template gives
            // null, and its first use below throws.
            Button bt1 = (Button)e.Row.Cells[7].FindControl("Button1");
            Button bt2 = (Button)e.Row.Cells[7].FindControl("Button2");
            Button bt3 = (Button)e.Row.Cells[7].FindControl("Button3");
            
            //利用下面的语句，可以实现鼠标停留在GridView的行上时，颜色会发生变化
            e.Row.Attributes.Add("onmouseover", "javascript: this.className='tdbg5';");
            e.Row.Attributes.Add("onmouseout", "javascript: this.className='tdbg';");

            // Column 5 holds the state. Replace changes every 0 and 1 in the text, so only a value
            // of exactly "0" becomes 停止 and takes the stopped branch.
            TableCell cell = e.Row.Cells[5];
            cell.Text = cell.Text.Trim().Replace("0", "停止").Replace("1", "运行"); 
            if (cell.Text == "停止")
            {
                // A stopped row turns its first button into a start command with a confirm prompt.
                // A running row keeps the command name set in the markup and only gets the label
                // 停止.
                bt1.Text = "启动";
                cell.ForeColor = Color.Red;
                bt1.CommandName = "启动";
                bt1.OnClientClick = "return confirm('确认要启动此数据库吗？')";
            }
            else
            {
                bt1.Text = "停止";
                cell.ForeColor = Color.Green;
            }

            // The buttons are disabled when the matching engine test failed. A type other than
            // MSSQL or MYSQL leaves them as the markup sets them.
            if (e.Row.Cells[1].Text.ToUpper() == "MSSQL")
            {
                if (!mssql)
                {
                    bt1.Enabled = false;
                    bt2.Enabled = false;
                    bt3.Enabled = false;
                }
            }
            if (e.Row.Cells[1].Text.ToUpper() == "MYSQL")
            {
                if (!mysql)
                {
                    bt1.Enabled = false;
                    bt2.Enabled = false;
                    bt3.Enabled = false;
                }
            }
        }
    }
    protected void GridView1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        // The argument must hold at least three parts joined by '|', in the order dbid, account,
        // type. Fewer parts make the indexing below throw.
        string id = e.CommandArgument.ToString();
         
        string[] strid = id.Split('|');
         string dbid=strid[0];
         string account = strid[1];
         string type = strid[2];
        if (e.CommandName == "停止")
        {
            // Stopping identifies the database by account and type only; the dbid is not passed.
            vmService.StopDBUSer(account, type, Session["uid"].ToString());
        }

        if (e.CommandName == "启动")
        {
            vmService.StartDBUser(dbid, account, type, Session["uid"].ToString());
        }
        if (e.CommandName == "删除")
        {
            vmService.DeleteDBUSer(dbid, account, type, Session["uid"].ToString());
        }
        if (e.CommandName == "设置")
        {
            // Response.Redirect ends the request here, so the rebind below does not run for this
            // command.
            Response.Redirect("updateDataBase.aspx?dbid=" + dbid);
        }
        // The grid is rebound, so the row shows its new state after start, stop or delete.
        bindForm();
    }
}
