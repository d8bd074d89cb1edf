/*
 * Drives the example site's workflow form page through SiteClient, the way a browser does. Apply
 * builds Carl's leave form item by item. It stores an XPDL process (start, Approve by the relation
 * participant, Confirm by Dora, end) and an interview of an applicant. It then stores Carl's
 * filled-in form as an instance and starts it, keeping the first assignment. The tests GET the
 * page as different users and inspect fields through Tag. They post values back and check what is
 * persisted: the form data through Stored, the assignment state through Status, and the next
 * assignment. The resignation test instead starts a service's definition through ServiceOperation,
 * and the proxy test adds permissions and an agent record.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Kingdee.BOS.SystemFramework;
using Kingdee.Erp.Base.Workflow.Client;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>
	/// The workflow form page of the example site (site/MessageCenter/WorkflowForm.aspx), requested as a
	/// browser does. Carl applies for leave; the XPDL process has his manager Max approve it, then the
	/// director Dora. The form: days (a required number), start (a date), agree (yes/no drop-down),
	/// deputy (employee picker), unit (reference: the unit of whoever fills the form), a radio pair.
	/// </summary>
	[Collection("System.Web")]
	public class WebSiteTests
	{
		private const string Page = "MessageCenter/WorkflowForm.aspx";

		/// <summary>
		/// The sequence counter is shared by Item and Attribute, so items and attributes are
		/// numbered in the order they are created. Form must be set before the first Item call,
		/// because every item is stored under it.
		/// </summary>
		private class Leave
		{
			public PeopleTests.Org Org;
			public Guid Form, Instance, Approve = Guid.NewGuid(), Confirm = Guid.NewGuid();
			public Guid Days, Start, Agree, Deputy, Unit, Yes, No, Interview = Guid.NewGuid();
			public string ProcessId, Assignment;
			private int sequence;

			/// <summary>
			/// The column arguments are name/value pairs, each applied as an integer UPDATE. For
			/// example ("ValueSource", 1, "InputMode", 3) runs two updates. Every item is then made
			/// readable in both Approve and Confirm, and editable only in Approve.
			/// </summary>
			public Guid Item(Guid parent, FormItemType type, string name, string tag, params object[] columns)
			{
				Guid id = Guid.NewGuid();
				DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, ParentId, Sequence, FormItemType, Name, TagName) VALUES (?, ?, ?, ?, ?, ?, ?)",
					DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", Form),
					DbUtils.MakeNVarCharInParam("", parent == Guid.Empty ? null : parent.ToString(), 36), DbUtils.MakeInt32InParam("", sequence++),
					DbUtils.MakeInt32InParam("", (int)type), DbUtils.MakeNVarCharInParam("", name, 255), DbUtils.MakeNVarCharInParam("", tag, 50));
				// The column name is spliced into the SQL text, so only the literal names passed
				// in this file go there; the value travels as a parameter.
				for (int i = 0; i < columns.Length; i += 2)
					DbUtils.RunCommand("UPDATE Frm_FormItems SET " + columns[i] + " = ? WHERE Id = ?",
						DbUtils.MakeInt32InParam("", Convert.ToInt32(columns[i + 1])), DbUtils.MakeGuidInParam("", id));
				foreach (Guid activity in new[] { Approve, Confirm })
					DbUtils.RunCommand("INSERT INTO Frm_FormItemActivities (FormItemId, ActivityId, AllowRead, AllowEdit) VALUES (?, ?, 1, ?)",
						DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", activity), DbUtils.MakeBitInParam("", activity == Approve));
				return id;
			}

			/// <summary>
			/// The attribute is stored as an HTML attribute of the item and rendered on its tag, as
			/// the radios' name and value show in WF1 and WF2.
			/// </summary>
			public void Attribute(Guid item, string name, string value)
			{
				DbUtils.RunCommand("INSERT INTO Frm_FormItemAttributes (FormItemId, Sequence, Name, Value) VALUES (?, ?, ?, ?)",
					DbUtils.MakeGuidInParam("", item), DbUtils.MakeInt32InParam("", sequence++),
					DbUtils.MakeNVarCharInParam("", name, 100), DbUtils.MakeNVarCharInParam("", value, 0));
			}
		}

		/// <summary>Carl's leave application, started: its first assignment is Max's.</summary>
		private static Leave Apply()
		{
			Leave l = new Leave();
			l.Org = PeopleTests.MakeOrg();
			l.Form = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", l.Form));
			// The head and body items are top-level. WF1 expects the page to put styles, scripts
			// and picker functions into the head, and the toolbar onload into the body.
			l.Item(Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "head", "head");
			Guid body = l.Item(Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "body", "body");
			Guid form = l.Item(body, FormItemType.FormItemType_HtmlGeneric, "form", "form");
			Guid cell = l.Item(form, FormItemType.FormItemType_HtmlGeneric, "cell", "div");
			// Days is a required number (AllowNull 0). Start is a date, which is why it renders
			// with a calendar onfocus. Agree uses input mode 106, which renders as a yes/no
			// drop-down. Deputy uses input mode 3, the employee picker. Unit uses ValueSource 2
			// with SystemRefType 3, making it a reference.
			l.Days = l.Item(cell, FormItemType.FormItemType_HtmlInputText, "days", "input", "ValueSource", 1, "InputDataType", (int)IuputDataType.Number, "AllowNull", 0);
			l.Start = l.Item(cell, FormItemType.FormItemType_HtmlInputText, "start", "input", "ValueSource", 1, "InputDataType", (int)IuputDataType.Date);
			l.Agree = l.Item(cell, FormItemType.FormItemType_HtmlInputText, "agree", "input", "ValueSource", 1, "InputMode", 106);
			l.Deputy = l.Item(cell, FormItemType.FormItemType_HtmlInputText, "deputy", "input", "ValueSource", 1, "InputMode", 3);
			l.Unit = l.Item(cell, FormItemType.FormItemType_HtmlInputText, "unit", "input", "ValueSource", 2, "SystemRefType", 3);
			// Two references of type 100 read interview data. Their SystemTableField path picks
			// the applicant's name and the applicant's school records.
			foreach (string[] field in new[] { new[] { "cand", "interviewee.name" }, new[] { "school", "interviewee.schoolrecord" } })
				DbUtils.RunCommand("UPDATE Frm_FormItems SET SystemTableField = ? WHERE Id = ?", DbUtils.MakeNVarCharInParam("", field[1], 255),
					DbUtils.MakeGuidInParam("", l.Item(cell, FormItemType.FormItemType_HtmlInputText, field[0], "input", "ValueSource", 2, "SystemRefType", 100)));
			// Both radios carry the HTML name "paid" through attributes, so they form one group
			// with the values Y and N. The stored value is kept on the Yes item.
			l.Yes = l.Item(cell, FormItemType.FormItemType_HtmlInputRadioButton, "rdoYes", "input", "ValueSource", 1);
			l.Attribute(l.Yes, "name", "paid");
			l.Attribute(l.Yes, "value", "Y");
			l.No = l.Item(cell, FormItemType.FormItemType_HtmlInputRadioButton, "rdoNo", "input", "ValueSource", 1);
			l.Attribute(l.No, "name", "paid");
			l.Attribute(l.No, "value", "N");

			l.ProcessId = Guid.NewGuid().ToString();
			string xpdl = "<Package Id='Global'><WorkflowProcesses><WorkflowProcess Id='" + l.ProcessId + "' Name='Leave'><Participants>"
				+ "<Participant Id='manager' Name='manager'><ParticipantType Type='RELATION'/><ExtendedAttributes><ExtendedAttribute Name='relationType'>1</ExtendedAttribute></ExtendedAttributes></Participant>"
				+ "<Participant Id='dora' Name='dora' ParterId='" + l.Org.Dora + "'><ParticipantType Type='HUMAN'/></Participant></Participants><Activities>"
				+ "<Activity Id='s' Name='start'><Route/></Activity>"
				+ "<Activity Id='" + l.Approve + "' Name='Approve'><Implementation><Tool Id='t'/></Implementation><Performer>manager</Performer></Activity>"
				+ "<Activity Id='" + l.Confirm + "' Name='Confirm'><Implementation><Tool Id='t'/></Implementation><Performer>dora</Performer></Activity>"
				+ "<Activity Id='e' Name='end'><Route/></Activity></Activities><Transitions>"
				+ "<Transition Id='t1' From='s' To='" + l.Approve + "'/><Transition Id='t2' From='" + l.Approve + "' To='" + l.Confirm + "'/><Transition Id='t3' From='" + l.Confirm + "' To='e'/>"
				+ "</Transitions><ExtendedAttributes><ExtendedAttribute Name='StartActivity'>s</ExtendedAttribute></ExtendedAttributes></WorkflowProcess></WorkflowProcesses></Package>";
			// The definition is published (FPublishStatus 1) and valid from today for a year, so
			// it is current when StartProcess runs.
			DbUtils.RunCommand("INSERT INTO t_wf_DefProcess (FProcessID, FormId, FCode, FName, FProcessXml, FPublishStatus, FCreateDate, FValidFrom, FValidTo) VALUES (?, ?, ?, 'Leave', ?, 1, ?, ?, ?)",
				DbUtils.MakeNVarCharInParam("", l.ProcessId, 36), DbUtils.MakeGuidInParam("", l.Form),
				DbUtils.MakeNVarCharInParam("", "CODE_" + l.ProcessId, 255), DbUtils.MakeTextInParam("", xpdl), DbUtils.MakeDateTimeInParam("", DateTime.Today),
				DbUtils.MakeDateTimeInParam("", DateTime.Today), DbUtils.MakeDateTimeInParam("", DateTime.Today.AddYears(1)));

			// an interview of an applicant for Carl's position, who went to two schools
			Guid applicant = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO rec_applicant (ID, FName) VALUES (?, 'Pat')", DbUtils.MakeGuidInParam("", applicant));
			DbUtils.RunCommand("INSERT INTO rec_interview (ID, FApplicantID, FPositionID) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", l.Interview),
				DbUtils.MakeGuidInParam("", applicant), DbUtils.MakeGuidInParam("", l.Org.Clerk));
			// The second school has a NULL end date. WF1 expects it rendered with the open-ended
			// text seen in its expected value, on a second line joined by CRLF.
			DbUtils.RunCommand("INSERT INTO rec_applicant_edu (ID, FApplicantID, FBeginDate, FEndDate, FGraduateSchool, FSpeciality, FDiploma) VALUES (?, ?, '2010-09-01', '2014-07-01', 'North U', 'Maths', 'BSc'), (?, ?, '2014-09-01', NULL, 'South U', 'Physics', 'MSc')",
				DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", applicant), DbUtils.MakeGuidInParam("", Guid.NewGuid()), DbUtils.MakeGuidInParam("", applicant));

			// the application as Carl filled it in
			Form model = FormFactory.Instance.GetForm(l.Form);
			ProcessFormData data = new ProcessFormData(model);
			// Deputy gets both a display name and an id. The page must show the name read-only and
			// the id in the hidden field.
			data.SetValue(Field(l.Days), "3");
			data.SetValue(Field(l.Start), "2030-05-02");
			data.SetValue(Field(l.Agree), "1");
			data.SetValue(Field(l.Deputy), "Ann " + l.Org.Tag);
			data.SetValueID(Field(l.Deputy), l.Org.Ann.ToString());
			data.SetValue(Field(l.Yes), "Y");
			l.Instance = Guid.NewGuid();
			// The instance row (state 1, initiator Carl) holds the form data as XML from
			// CopyToXmlString. The page later reads the field values back from it.
			DbUtils.RunCommand("INSERT INTO Wf_ProcessInstances (Id, DefinitionId, FormData, State, CreationTime, InitiatorEmId) VALUES (?, ?, ?, 1, ?, ?)",
				DbUtils.MakeGuidInParam("", l.Instance), DbUtils.MakeNVarCharInParam("", l.ProcessId, 36), DbUtils.MakeTextInParam("", data.CopyToXmlString()),
				DbUtils.MakeDateTimeInParam("", DateTime.Now), DbUtils.MakeGuidInParam("", l.Org.Carl));
			string instance;
			ArrayList next;
			// StartProcess runs as Carl's user and returns the first assignment's id through out
			// l.Assignment. The tests use that id in every page request.
			AssignmentManager.StartProcess(new KDConnectionInfo { UserID = l.Org.CarlUser.ToString() }, l.ProcessId, l.Instance.ToString(),
				"Leave", "Leave of Carl", "", "", out instance, out l.Assignment, out next);
			return l;
		}

		private static FormItem Field(Guid id)
		{
			return FormItemFactory.Instance.GetFormItem(id);
		}

		private static string Account(Guid user)
		{
			return "u" + user.ToString("N");
		}

		/// <summary>
		/// Status 0 is what the tests treat as still open; after a successful submit the status
		/// becomes AssignmentManager.Completed.
		/// </summary>
		private static int Status(string assignment)
		{
			return Convert.ToInt32(DbUtils.RunScalarCommand("SELECT FStatus FROM t_wf_runassignment WHERE FID = ?", DbUtils.MakeNVarCharInParam("", assignment, 36)));
		}

		/// <summary>The instance's form data as stored.</summary>
		private static ProcessFormData Stored(Leave l)
		{
			// Reloading from the database shows what a submit persisted, not what is in memory.
			ProcessFormData data = new ProcessFormData(FormFactory.Instance.GetForm(l.Form));
			data.Load(ProcessInstanceFactory.Instance.GetProcessInstanceFormData(l.Instance));
			return data;
		}

		private static string Tag(string html, string name)
		{
			// The closing quote after the name in the pattern keeps Tag(html, "deputy") from
			// matching "deputy_hd_id". When no tag matches, the result is an empty string, so a
			// Contains assertion fails rather than throws.
			return Regex.Match(html, "<(input|select)[^>]*name=\"MyForm\\$" + Regex.Escape(name) + "\"[^>]*>").Value;
		}

		[Fact]
		public void WF1_WF5_WF7_ApproverSeesTheStoredFormFilledFromTheProcessData()
		{
			Leave l = Apply();
			SiteClient max = new SiteClient(Account(l.Org.MaxUser));

			// The interviewid parameter is what lets the two interview references resolve to Pat
			// and his schools.
			string html = max.Get(Page, "AssignmentID=" + l.Assignment + "&interviewid=" + l.Interview);

			Assert.Equal(200, max.Status);
			// the page is the form: its head gets the styles, scripts and picker functions, the body the toolbar hook
			Assert.Contains("<script language=\"javascript\" src=\"../js/public.js\"></script>", html);
			Assert.Contains("function showemployeesselecttree(itemName)", html);
			Assert.Contains("onload=\"createToolBar()\"", html);
			Assert.Contains("value=\"3\"", Tag(html, "days"));
			Assert.Contains("value=\"2030-05-02\"", Tag(html, "start"));
			Assert.Contains("onfocus=\"calendar(&#39;date&#39;);\"", Tag(html, "start"));
			// WF5: yes/no is a drop-down showing the stored choice
			Assert.Matches("<select name=\"MyForm\\$agree\"[^>]*>\\s*<option selected=\"selected\" value=\"1\">是</option>\\s*<option value=\"0\">否</option>", html);
			// the employee picker: the stored name read-only, its id hidden, the lookup
			Assert.Contains("value=\"Ann " + l.Org.Tag + "\"", Tag(html, "deputy"));
			Assert.Contains("readonly=\"readonly\"", Tag(html, "deputy"));
			Assert.Contains("value=\"" + l.Org.Ann + "\"", Tag(html, "deputy_hd_id"));
			Assert.Contains("onclick=\"showemployeesselecttree('deputy');\"", html);
			// WF7: the reference names the unit of the one who fills the form, with its id
			Assert.Contains("value=\"Sales " + l.Org.Tag + "\"", Tag(html, "unit"));
			Assert.Contains("value=\"" + l.Org.Dept + "\"", Tag(html, "unit_hd_id"));
			// WF7: references to the interview the request names: the applicant (with the interview's id) and his schools
			Assert.Contains("value=\"Pat\"", Tag(html, "cand"));
			Assert.Contains("value=\"" + l.Interview + "\"", Tag(html, "cand_hd_id"));
			Assert.Contains("value=\"2010-09-01 2014-07-01 North U Maths BSc\r\n2014-09-01 至今       South U Physics MSc\"", Tag(html, "school"));
			Assert.Matches("<input value=\"Y\" id=\"MyForm_rdoYes\" type=\"radio\" name=\"MyForm\\$paid\" checked=\"checked\" />", html);

			// Dora has no assignment here: she may read the form, not edit it
			string read = new SiteClient(Account(l.Org.DoraUser)).Get(Page, "AssignmentID=" + l.Assignment);
			Assert.Contains("readonly=\"readonly\"", Tag(read, "days"));
			Assert.Contains("disabled=\"disabled\"", Tag(read, "agree"));
			Assert.DoesNotContain("lookup.gif", read);

			// in design mode each field answers the designer's double-click
			Assert.Contains("ondblclick=\"call_doubleclick(&#39;days&#39;)\"", Tag(max.Get(Page, "AssignmentID=" + l.Assignment + "&Mode=design"), "days"));
		}

		[Fact]
		public void WF2_PostedValuesAreCheckedStoredAndTheSubmitMovesTheProcessOn()
		{
			Leave l = Apply();
			SiteClient max = new SiteClient(Account(l.Org.MaxUser));
			// The first GET loads the page so the postbacks below have a rendered form to post
			// from.
			max.Get(Page, "AssignmentID=" + l.Assignment);

			// a number field with letters: refused, nothing stored, the assignment stays open
			string html = max.PostBack(Page, "AssignmentID=" + l.Assignment, "agreeTo", "MyForm$days", "five");
			Assert.Contains("alert('", html);
			Assert.Contains("必须是数字", html);
			Assert.Equal(0, Status(l.Assignment));
			Assert.Equal("3", Stored(l).GetString(Field(l.Days)));

			// the radio group posts under the name it is rendered with
			string paid = Regex.Match(html, "id=\"MyForm_rdoNo\" type=\"radio\" name=\"([^\"]*)\"").Groups[1].Value;
			html = max.PostBack(Page, "AssignmentID=" + l.Assignment, "agreeTo", "MyForm$days", "5", "MyForm$start", "2030-06-01",
				"MyForm$agree", "0", paid, "N");

			Assert.Contains("alert('已提交。');", html);
			ProcessFormData data = Stored(l);
			Assert.Equal("5", data.GetString(Field(l.Days)));
			Assert.Equal("2030-06-01", data.GetString(Field(l.Start)));
			Assert.Equal("0", data.GetString(Field(l.Agree)));
			// Deputy was not among the posted fields, yet its stored id is still Ann's.
			Assert.Equal(l.Org.Ann.ToString(), data.GetStringID(Field(l.Deputy)));
			Assert.Equal("N", data.GetString(Field(l.Yes)));
			Assert.Equal(AssignmentManager.Completed, Status(l.Assignment));
			// Submitting moves the process on: an open assignment for Confirm now exists, and its
			// resource is Dora.
			Assert.Equal(l.Org.Dora.ToString(), Scalar("SELECT FResourceID FROM t_wf_runassignment WHERE FProcessInstID = ? AND FActivityID = ? AND FStatus = 0",
				l.Instance, l.Confirm).ToString());

			// the same submit again: the assignment is done
			html = max.PostBack(Page, "AssignmentID=" + l.Assignment, "agreeTo");
			Assert.Contains("未能提交", html);
		}

		// Carl's resignation, submitted through ServiceOperation.Submit, starts the service's built-in definition
		// (given a form bound to its key data) at his unit's principal Max; Max's submit on the page ends the
		// approval, and the program hands it to the resignation handler: its job is queued, its record stored.
		[Fact]
		public void XB8_HR11_AResignationApprovedOnThePageQueuesItsJobAndStoresItsRecord()
		{
			PeopleTests.Org o = PeopleTests.MakeOrg();
			// The work-info row gives Carl type 1.
			Run("INSERT INTO HM_EM_WorkInfo (EM_ID, Type_) VALUES (?, 1)", o.Carl);
			Kingdee.ERP.HRMS.Human.Service service = Kingdee.ERP.HRMS.Human.ServiceFactory.Instance.GetService(new Guid("859816B9-5CB7-4B6D-9D06-63E61AF0F06D"));
			Guid process = new Guid(new ServiceOperation(service).GetProcessId());
			// Each row is a key data name, a text value and, optionally, an id. The planned leave
			// date given here is what the dimission record and the job must carry.
			string[][] values = { new[] { "姓名", "Carl", o.Carl.ToString() }, new[] { "职位", "Clerk", o.Clerk.ToString() }, new[] { "部门", "Sales", o.Dept.ToString() },
				new[] { "拟离职日期", "2974-02-01" }, new[] { "辞职后管理部门", "Sales", o.Dept.ToString() } };
			// Leave is used here only for its Item helper, with the new form set so items attach
			// to it.
			Leave f = new Leave { Form = Guid.NewGuid() };
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", f.Form));
			// The service's definition is bound to this form so the page can render it.
			DbUtils.RunCommand("UPDATE t_Wf_DefProcess SET FormId = ? WHERE FProcessID = ?", DbUtils.MakeGuidInParam("", f.Form), DbUtils.MakeNVarCharInParam("", process.ToString(), 36));
			f.Item(Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "head", "head");
			Guid cell = f.Item(f.Item(Guid.Empty, FormItemType.FormItemType_HtmlGeneric, "body", "body"), FormItemType.FormItemType_HtmlGeneric, "form", "form");
			// Fields k0 to k4 are each tied through KeyDataID to the definition's key data of the
			// same name, so the handler can read the values by name.
			for (int i = 0; i < values.Length; i++)
				DbUtils.RunCommand("UPDATE Frm_FormItems SET KeyDataID = ? WHERE Id = ?", DbUtils.MakeGuidInParam("", ProcessFormKeyData.GetInstance(process, values[i][0]).ID),
					DbUtils.MakeGuidInParam("", f.Item(cell, FormItemType.FormItemType_HtmlInputText, "k" + i, "input", "ValueSource", 1)));
			ProcessFormData data = new ProcessFormData(FormFactory.Instance.GetForm(f.Form));
			XpdlTests.Fill(data, process, values);
			new ServiceOperation(data, service).Submit(Account(o.CarlUser), DbUtils.ConnectionString);
			object instance = Scalar("SELECT Id FROM Wf_ProcessInstances WHERE DefinitionId = ? AND InitiatorEmId = ?", process, o.Carl);
			// Max's assignment is found by his employee id as the assignment's resource.
			string assignment = (string)Scalar("SELECT FID FROM t_wf_runassignment WHERE FProcessInstID = ? AND FResourceID = ?", instance, o.Max);

			SiteClient max = new SiteClient(Account(o.MaxUser));
			max.Get(Page, "AssignmentID=" + assignment);
			Assert.Contains("alert('已提交。');", max.PostBack(Page, "AssignmentID=" + assignment, "agreeTo"));

			Assert.Equal("closed.completed", Scalar("SELECT FState FROM t_wf_runobject WHERE FKey = ?", instance));
			// The approved resignation is stored as a dimission record with the instance id as its
			// ID and IsValidStatus 0, dated from the posted leave date.
			Assert.Equal(new DateTime(2974, 2, 1), Scalar("SELECT DimissionDate FROM Wf_biz_DimissionInfo WHERE ID = ? AND EM_ID = ? AND IsValidStatus = 0", instance, o.Carl));
			// The handler's job is queued to start at that date, with the instance id among its
			// arguments.
			Assert.Equal(new DateTime(2974, 2, 1), Scalar("SELECT StartAtTime FROM HRMS_JobSchedulers WHERE TaskName = 'Kingdee.ERP.HRMS.Base.Workflow.DimissionHandler,WorkflowBF' AND Args LIKE ?", "%" + instance + "%"));
			// The queued job is deleted so it does not stay in the scheduler table after the test.
			Run("DELETE FROM HRMS_JobSchedulers WHERE Args LIKE ?", "%" + instance + "%");
		}

		private static void Right(Guid employee, Guid unit)
		{
			// Each row grants the employee SiteHost.FormPermission on one unit. Max gets Dept and
			// Dora gets Company.
			DbUtils.RunCommand("INSERT INTO HRMS_EmployeeRight_Table (EM_ID, PermissionID, UnitID) VALUES (?, ?, ?)", DbUtils.MakeGuidInParam("", employee),
				DbUtils.MakeGuidInParam("", SiteHost.FormPermission), DbUtils.MakeGuidInParam("", unit));
		}

		[Fact]
		public void PX4_AnAgentSeesThePrincipalsFormAndSubmitsHisAssignment()
		{
			Leave l = Apply();
			Right(l.Org.Max, l.Org.Dept);
			Right(l.Org.Dora, l.Org.Company);
			Guid proxy = Guid.NewGuid();
			// The proxy record (status 1, from today for seven days) makes Dora the agent of Max.
			DbUtils.RunCommand("INSERT INTO HR_WF_Proxy (FID, FAgentID, FPrincipalID, FStartDate, FEndDate, FCreateDate, FStatus) VALUES (?, ?, ?, ?, ?, ?, 1)",
				DbUtils.MakeGuidInParam("", proxy), DbUtils.MakeGuidInParam("", l.Org.Dora), DbUtils.MakeGuidInParam("", l.Org.Max),
				DbUtils.MakeDateTimeInParam("", DateTime.Today), DbUtils.MakeDateTimeInParam("", DateTime.Today.AddDays(7)), DbUtils.MakeDateTimeInParam("", DateTime.Now));
			SiteClient dora = new SiteClient(Account(l.Org.DoraUser));

			// as herself she may not submit Max's assignment
			dora.Get(Page, "AssignmentID=" + l.Assignment);
			Assert.Contains("未能提交", dora.PostBack(Page, "AssignmentID=" + l.Assignment, "agreeTo"));
			Assert.Equal(0, Status(l.Assignment));

			// Carl, who is not the agent, may not act for Max through the proxy
			string query = "AssignmentID=" + l.Assignment + "&ProxyID=" + proxy;
			SiteClient carl = new SiteClient(Account(l.Org.CarlUser));
			carl.Get(Page, query);
			// Carl is not the proxy's agent, so the page answers his request with status 500, and
			// his postback leaves the assignment open.
			Assert.Equal(500, carl.Status);
			carl.PostBack(Page, query, "agreeTo");
			Assert.Equal(0, Status(l.Assignment));

			// as Max's proxy she edits his form, her pickers bounded by his units, and submits it
			string html = dora.Get(Page, query);
			Assert.DoesNotContain("readonly", Tag(html, "days"));
			// Acting as proxy, Dora's picker search is bounded by the unit code built from the org
			// tag, not by her own Company grant.
			Assert.Contains("GeneralSearch('employee',false,10,'C" + l.Org.Tag + ".01','status=1','select');", html);
			// The page carries ProxyID forward, so the following postback still acts for Max.
			Assert.Contains("ProxyID=" + proxy, html);
			html = dora.PostBack(Page, query, "agreeTo", "MyForm$days", "4");

			Assert.Contains("alert('已提交。');", html);
			Assert.Equal(AssignmentManager.Completed, Status(l.Assignment));
			Assert.Equal("4", Stored(l).GetString(Field(l.Days)));
		}
	}
}
