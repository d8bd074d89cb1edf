<%@ Page Language="C#" EnableSessionState="True" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.WebUI" %>
<script runat="server">
	// A stand-in for signing in (not rebuilt here): ?account= names an account of HRMS_Users, which
	// becomes the session's user without a password; then on to ReturnUrl, by default the workflow form.
	void Page_Load(object sender, EventArgs e)
	{
		string account = Request["account"];
		if (string.IsNullOrEmpty(account))
			return;
		// (the page has a User of its own)
		Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User user = Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User.GetUser(account);
		if (user == null)
		{
			message.Text = "No account " + Server.HtmlEncode(account) + ".";
			return;
		}
		WebUtils.CurrentUser = user;
		Response.Redirect(string.IsNullOrEmpty(Request["ReturnUrl"]) ? "MessageCenter/WorkflowForm.aspx" : Request["ReturnUrl"]);
	}
</script>
<html>
<head><title>Sign in</title></head>
<body>
<form method="get" action="Login.aspx">
	Account: <input name="account" /> <input type="hidden" name="ReturnUrl" value="<%= Server.HtmlEncode(Request["ReturnUrl"] ?? "") %>" />
	<input type="submit" value="Sign in" />
	<asp:Literal id="message" runat="server" />
</form>
</body>
</html>
