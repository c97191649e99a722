<%@ Page Language="C#" %>
<script runat="server">
	// Test-only page, put into run/admin by run-tests and never by ./start: it seeds the session
	// the way a login behind the licence check would, so that tests and tries begin behind it.
	void Page_Load(object sender, EventArgs e)
	{
		Session["username"] = Request["username"];
		Session["uid"] = Request["uid"];
		Response.Write("ok");
	}
</script>
