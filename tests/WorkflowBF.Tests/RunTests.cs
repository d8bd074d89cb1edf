using System;
using System.Data;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Xunit;

namespace WorkflowBF.Tests
{
	/// <summary>Running processes of the in-house engine (issue 7), each test with its own people and process.</summary>
	public class RunTests
	{
		private static User AddUser(string name)
		{
			Guid employee = Guid.NewGuid(), user = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HM_Employees (EM_ID, Code, Name) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", employee),
				DbUtils.MakeNVarCharInParam("", name, 50), DbUtils.MakeNVarCharInParam("", name, 100));
			DbUtils.RunCommand("INSERT INTO HRMS_Users (ID, Account, Name, FEmpID) VALUES (?, ?, ?, ?)", DbUtils.MakeGuidInParam("", user),
				DbUtils.MakeNVarCharInParam("", name + user.ToString("N"), 50), DbUtils.MakeNVarCharInParam("", name, 100), DbUtils.MakeGuidInParam("", employee));
			return User.GetUser(user);
		}

		private static DataTable Messages(User receiver)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT m.*, u.Account AS SenderAccount FROM HRMS_Messages m LEFT JOIN HRMS_Users u ON u.ID = m.FSenderID WHERE m.FReceiverID = ? ORDER BY m.FKind",
				out table, DbUtils.MakeGuidInParam("", receiver.ID));
			return table;
		}

		[Fact]
		public void RUN11_WorkflowMessagesAndApprovalTasksReachTheirReceivers()
		{
			User ann = AddUser("Ann"), bob = AddUser("Bob");
			UserCollection both = new UserCollection();
			both.Add(ann);
			both.Add(bob);
			Guid source = Guid.NewGuid(), serviceData = Guid.NewGuid(), activityInstance = Guid.NewGuid();
			HRMSRuntime.DbSetting.MachineName = "http://hr.example";

			WorkflowUtils.SendTask(both, "Leave", "Ann asks for leave");
			WorkflowUtils.SendApproveTask(both, ann.ID, "Leave.aspx", "Approve leave", source, serviceData, activityInstance);

			DataTable bobs = Messages(bob);
			Assert.Equal(2, bobs.Rows.Count);
			Assert.Equal("message", bobs.Rows[0]["FKind"]);
			Assert.Equal("Workflow", bobs.Rows[0]["SenderAccount"]);
			Assert.Equal("Ann asks for leave", bobs.Rows[0]["FContent"]);
			Assert.Equal("task", bobs.Rows[1]["FKind"]);
			Assert.Equal(ann.ID, bobs.Rows[1]["FSenderID"]);
			Assert.Equal("Approve leave", bobs.Rows[1]["FTitle"]);
			Assert.Equal(source, bobs.Rows[1]["FSourceID"]);
			Assert.Equal("../Workflow/Approve.aspx?serviceDataId=" + serviceData + "&activityInstanceId=" + activityInstance + "&dataId=" + source + "&url=Leave.aspx",
				bobs.Rows[1]["FUrl"]);
			Assert.Contains("http://hr.example/Login.aspx", (string)bobs.Rows[1]["FContent"]);
			Assert.Equal(2, Messages(ann).Rows.Count);
		}
	}
}
