<%@ Page Language="C#" Inherits="Kingdee.HR.Base.KDPoxyPage" EnableSessionState="True" %>
<%@ Register TagPrefix="kd" Namespace="Kingdee.ERP.HRMS.KDHRWebControls" Assembly="WorkflowBF" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Base.Workflow" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.Data" %>
<%@ Import Namespace="Kingdee.ERP.HRMS.WebUI" %>
<script runat="server">
	// The workflow form of an assignment of the XPDL engine (?AssignmentID=, else the oldest open one
	// of the signed-in employee): editable while the assignment is open and the employee's (with
	// ?ProxyID= the principal's), else read only; ?Mode=read reads it, ?Mode=design shows it in the
	// form designer's mode. FormBuilder renders the whole page; its toolbar actions post back "save"
	// (keep the posted values in the process instance) and "agreeTo" (keep them and submit the assignment).
	void Page_Load(object sender, EventArgs e)
	{
		if (WebUtils.CurrentUser == null)
		{
			Response.Redirect("../Login.aspx?ReturnUrl=" + Server.UrlEncode(Request.RawUrl));
			return;
		}
		if (AssignmentID.Length == 0)
		{
			object first = DbUtils.RunScalarCommand("SELECT FID FROM t_wf_runassignment WHERE FResourceID = ? AND FStatus IN (0, 1, 2) ORDER BY FCreationDateTime",
				DbUtils.MakeNVarCharInParam("", EmployeeID, 36));
			if (first != null)
				Response.Redirect("WorkflowForm.aspx?AssignmentID=" + first + (IsProxyMode ? "&ProxyID=" + ProxyID : ""));
			MyForm.ReturnMessage = "没有待处理的任务。";
			return;
		}
		DataTable table;
		DbUtils.RunSelectCommand("SELECT FProcessInstID, FActivityID, FResourceID, FStatus FROM t_wf_runassignment WHERE FID = ?", out table,
			DbUtils.MakeNVarCharInParam("", AssignmentID, 36));
		if (table.Rows.Count == 0)
		{
			MyForm.ReturnMessage = "没有这个任务。";
			return;
		}
		DataRow assignment = table.Rows[0];
		ProcessInstance instance = ProcessInstanceFactory.Instance.GetProcessInstance(new Guid(assignment["FProcessInstID"].ToString()));
		bool mine = Convert.ToInt32(assignment["FStatus"]) <= 2 && string.Equals(assignment["FResourceID"].ToString(), EmployeeID, StringComparison.OrdinalIgnoreCase);
		if (!IsPostBack)
		{
			MyForm.Mode = Request["Mode"] == "design" ? FormBuilder.DESIGN_MODE : mine && Request["Mode"] != "read" ? FormBuilder.EDIT_MODE : FormBuilder.READ_MODE;
			MyForm.Process = instance.Process;
			MyForm.FormId = instance.Process.FormId.ToString();
			MyForm.ProcessInstanceID = instance.Id;
			MyForm.ActivityDefID = assignment["FActivityID"].ToString();
			MyForm.DataSource = instance.ProcessData as ProcessFormData;
			MyForm.EmpID = CurrentEmployee.ID;
			string permission = ConfigurationManager.AppSettings["FormPermissionID"];
			if (!string.IsNullOrEmpty(permission))
				MyForm.RightCode = GetPemissionCodeString(new Guid(permission));
		}
		MyForm.ProxyID = ProxyID;

		string action = Request.Form["__EVENTTARGET"];
		const string NotYours = "未能提交：这个任务已经处理，或不是您的。";
		if (!IsPostBack || (action != "save" && action != "agreeTo"))
			return;
		if (!mine)
		{
			Say(NotYours);
			return;
		}
		try
		{
			instance.ProcessData = MyForm.Data;
			if (action == "save")
				Say("已保存。");
			else
				Say(SubmitAssignment(instance.Id.ToString(), instance.Process.Name, null) ? "已提交。" : NotYours);
		}
		catch (ArgumentException ex)
		{
			Say(ex.Message);
		}
	}

	void Say(string text)
	{
		MyForm.JavaScriptProg = "alert('" + HttpUtility.JavaScriptStringEncode(text) + "');";
	}
</script>
<kd:FormBuilder id="MyForm" runat="server" />
