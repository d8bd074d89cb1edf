/*
 * Tests the workflow form pickers and the system-reference catalogue against the test database.
 * One set checks what the designer lists: the input modes from SystemDataTreeManager, the XML tree
 * SystemDataRefManager builds, and the transfer-out reference reading a name from a temporary form
 * value. WebFormPickerTests checks how a picker decorates a field's cell and what script it emits.
 * Each picker test first calls NewRequest, because pickers read and write HttpContext.Current's
 * session. StoreField then stores a one-field form and loads it back through the factories. Attach
 * hands that field to a freshly looked-up picker in a table cell.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>Pickers and system references of workflow forms, for the designer and the form page.</summary>
	public class WebFormTests
	{
		/// <summary>
		/// Hashtable.Add throws on a key it already holds, so filling `seen` by Index proves that
		/// none of the 28 listed pickers shares an input mode.
		/// </summary>
		[Fact]
		public void WF3_DesignerListsEveryInputModeOnceAndHandsOutNewPickers()
		{
			ArrayList list = SystemDataTreeManager.Instance.List();

			Assert.Equal(28, list.Count);
			Hashtable seen = new Hashtable();
			foreach (ISystemDataTree tree in list)
			{
				seen.Add(tree.Index, tree.Name);
				Assert.NotEqual("", tree.Name_EN);
			}
			Assert.Equal("在公司员工中选择", seen[3]);
			ISystemDataTree employees = SystemDataTreeManager.Instance[3];
			Assert.IsType<SystemEmployeeTree>(employees);
			// The picker the indexer returns equals none of the listed objects, so the indexer
			// gives out its own instance rather than one from List.
			Assert.DoesNotContain(employees, list.ToArray());
			Assert.Null(SystemDataTreeManager.Instance[16]);
			// Registering another yes/no list is refused with ArgumentException because its input
			// mode is already registered.
			Assert.Throws<ArgumentException>(() => SystemDataTreeManager.Instance.Register(new SystemYesOrNoList()));
		}

		/// <summary>
		/// Stores a table of category Human.Employee with two fields. Spouse is neither locked nor
		/// referenced. Relation has FIsWorkFlowLock 1 and is pointed at Spouse. The catalogue is
		/// then rendered in English and in simplified Chinese and searched by node ID.
		/// </summary>
		[Fact]
		public void WF6_CatalogueOfSystemReferencesAsTreeXml()
		{
			Guid table = Guid.NewGuid(), field = Guid.NewGuid(), lockedRef = Guid.NewGuid();
			// Eight hex characters of a new Guid make the table name and system table name unique
			// per run, since rows stay in the database between tests.
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			DbUtils.RunCommand("INSERT INTO HRMS_Tables (ID, Name, Name_EN, Name_CHT, sys_table_name, category, TableType, IsView) VALUES (?, ?, ?, ?, ?, 'Human.Employee', 1, 0)",
				DbUtils.MakeGuidInParam("", table), DbUtils.MakeNVarCharInParam("", "家庭" + tag, 50), DbUtils.MakeNVarCharInParam("", "Family " + tag, 50),
				DbUtils.MakeNVarCharInParam("", "家庭" + tag, 50), DbUtils.MakeNVarCharInParam("", "HM_Family" + tag, 50));
			DbUtils.RunCommand("INSERT INTO HRMS_Fields (ID, TableID, Name, Name_EN, Name_CHT, sys_field_name_, FIsWorkFlowLock) VALUES (?, ?, '配偶', 'Spouse', '配偶', 'Spouse', 0), (?, ?, '关系', 'Relation', '關係', 'Relation', 1)",
				DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", table), DbUtils.MakeGuidInParam("", lockedRef), DbUtils.MakeGuidInParam("", table));
			// Only Relation gets reffieldid and refshowfieldid, so it is the referencing field.
			// That is why its Tag reads "RefLock" below while Spouse stays "UnRefUnLock".
			DbUtils.RunCommand("UPDATE HRMS_Fields SET reffieldid = ?, refshowfieldid = ? WHERE ID = ?",
				DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", lockedRef));

			XmlDocument en = new XmlDocument();
			en.LoadXml(SystemDataRefManager.Instance.GetSysDataXml("en"));
			XmlDocument zh = new XmlDocument();
			zh.LoadXml(SystemDataRefManager.Instance.GetSysDataXml("zh-chs"));

			// The common references sit under the node '*0' of the first top-level node, and there
			// must be 17 of them.
			XmlNodeList common = en.SelectNodes("/TreeViewData/TreeNode/TreeNode[@ID='*0']/TreeNode");
			Assert.Equal(17, common.Count);
			Assert.Equal("Emp. Name", en.SelectSingleNode("//TreeNode[@ID='1']/@Text").Value);
			// the dictionary column reference (14) and the interview (100) have no name: they stand under their own nodes
			Assert.Null(en.SelectSingleNode("//TreeNode[@ID='14']"));
			Assert.Null(en.SelectSingleNode("//TreeNode[@ID='100']"));
			// The new table appears under node '**1', with its system table name as the ID and its
			// English name as the Text. Each field's node ID is field$table, for example
			// Spouse$HM_Family1a2b3c4d.
			XmlNode family = en.SelectSingleNode("//TreeNode[@ID='**1']/TreeNode[@ID='HM_Family" + tag + "']");
			Assert.Equal("Family " + tag, family.Attributes["Text"].Value);
			Assert.Equal("UnRefUnLock", family.SelectSingleNode("TreeNode[@ID='Spouse$HM_Family" + tag + "']/@Tag").Value);
			Assert.Equal("RefLock", family.SelectSingleNode("TreeNode[@ID='Relation$HM_Family" + tag + "']/@Tag").Value);
			Assert.Equal("家庭" + tag, zh.SelectSingleNode("//TreeNode[@ID='HM_Family" + tag + "']/@Text").Value);
			Assert.Equal("员工的名称", zh.SelectSingleNode("//TreeNode[@ID='1']/@Text").Value);
			// Interview references stand under node '**3', with a dotted field path as the ID.
			Assert.NotNull(en.SelectSingleNode("//TreeNode[@ID='**3']/TreeNode[@ID='interviewee.name']"));
		}

		[Fact]
		public void WF7_TransferOutReferenceNamesTheEmployeeOfTheRecordBeingApplied()
		{
			// The field uses ValueSource 2 and SystemRefType 15, which make it a reference to
			// TransferOutRefID. It is tied through KeyDataID to a variant of employee type, and
			// reference 15 must resolve it to the transfer-out record's EmployeeName.
			Guid record = Guid.NewGuid(), employee = Guid.NewGuid(), variant = Guid.NewGuid(), formId = Guid.NewGuid(), field = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Wf_biz_TransferOutInfo (ID, EM_ID, EmployeeName, IsValidStatus, IsTransferIn) VALUES (?, ?, 'Eve', 1, 0)",
				DbUtils.MakeGuidInParam("", record), DbUtils.MakeGuidInParam("", employee));
			DbUtils.RunCommand("INSERT INTO Wf_ProcesseVariants (Id, Name, DataType) VALUES (?, '借调对象', ?)",
				DbUtils.MakeGuidInParam("", variant), DbUtils.MakeInt32InParam("", (int)DataType.Employee));
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", formId));
			DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, FormItemType, Name, TagName, ValueSource, SystemRefType, SystemRefObject, KeyDataID) VALUES (?, ?, ?, 'who', 'input', 2, 15, ?, ?)",
				DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", formId), DbUtils.MakeInt32InParam("", (int)FormItemType.FormItemType_HtmlInputText),
				DbUtils.MakeGuidInParam("", DefaultDataRef.TransferOutRefID), DbUtils.MakeGuidInParam("", variant));
			// The form data belongs to no stored instance; the only thing linking it to the record
			// is the temporary value set next.
			ProcessFormData data = new ProcessFormData(FormFactory.Instance.GetForm(formId));
			// a transfer-out application not yet started keeps the record's id as a temporary value
			data.SetTempValue(TransferOutHandler.TransferInfoIDName, record.ToString());

			Assert.Equal("Eve", SystemDataRefManager.Instance[15].GetRefDataName(FormItemFactory.Instance.GetFormItem(field), data));
		}
	}

	/// <summary>Pickers attached to form fields; they read and write the ASP.NET session.</summary>
	[Collection("System.Web")]
	public class WebFormPickerTests
	{
		/// <summary>A one-field form; the field is typed in by the step's performer through the picker of that input mode.</summary>
		internal static FormItem StoreField(int inputMode, out Form form)
		{
			// ValueSource 1 marks a field the performer types in, and InputMode selects the
			// picker. The form and item are reloaded through the factories so the picker sees them
			// as the pages load them.
			Guid formId = Guid.NewGuid(), id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO Frm_Forms (Id) VALUES (?)", DbUtils.MakeGuidInParam("", formId));
			DbUtils.RunCommand("INSERT INTO Frm_FormItems (Id, FormId, FormItemType, Name, TagName, ValueSource, InputMode) VALUES (?, ?, ?, 'fld', 'input', 1, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeGuidInParam("", formId),
				DbUtils.MakeInt32InParam("", (int)FormItemType.FormItemType_HtmlInputText), DbUtils.MakeInt32InParam("", inputMode));
			form = FormFactory.Instance.GetForm(formId);
			return FormItemFactory.Instance.GetFormItem(id);
		}

		/// <summary>The field in a cell, handed to the picker as FormBuilder hands it; gives the cell and the picker's script.</summary>
		private static Control Attach(int inputMode, FormItem item, ProcessFormData data, bool edit, out string script)
		{
			// The cell starts with just the input, whose ID is the item name. The picker appends
			// its controls after it: the hidden id at index 1 and the lookup literal at index 2,
			// as WF4 asserts.
			HtmlGenericControl cell = new HtmlGenericControl("td");
			HtmlInputText input = new HtmlInputText();
			input.ID = item.Name;
			cell.Controls.Add(input);
			ISystemDataTree picker = SystemDataTreeManager.Instance[inputMode];
			// RightCode is set before ProcessControl. It reappears verbatim as the fourth
			// GeneralSearch argument in the script, which bounds the search.
			picker.RightCode = "C01,C02";
			picker.ProcessControl(input, item, data, edit);
			// For a field the step may only read, the script is null (asserted at the end of WF4).
			script = picker.GetJavaScriptBody(string.Empty);
			return cell;
		}

		[Fact]
		public void WF4_EmployeeAndUnitPickersShowTheStoredChoiceAndSearchWithinTheRange()
		{
			// The request comes first because the employee picker writes the chosen id into the
			// session under WorkflowEmployeeID, checked below.
			NewRequest();
			Form form;
			FormItem employeeField = StoreField(3, out form);
			ProcessFormData data = new ProcessFormData(form);
			Guid emp = Guid.NewGuid();
			data.SetValue(employeeField, "Carl");
			data.SetValueID(employeeField, emp.ToString());
			string script;

			Control cell = Attach(3, employeeField, data, true, out script);

			HtmlInputText text = (HtmlInputText)cell.Controls[0];
			Assert.Equal("Carl", text.Value);
			Assert.Equal("readonly", text.Attributes["readonly"]);
			HtmlInputHidden id = (HtmlInputHidden)cell.Controls[1];
			// The hidden input is named item name + "_hd_id", for example "fld" becomes
			// "fld_hd_id". The script writes to 'MyForm_'+itemName+'_hd_id', matching the control
			// once the page prefixes it.
			Assert.Equal("fld_hd_id", id.ID);
			Assert.Equal(emp.ToString(), id.Value);
			Assert.Equal("employee", id.Attributes["item_type"]);
			Assert.Equal("false", id.Attributes["IsKeyData"]);
			Assert.StartsWith("<img src=\"../images/lookup.gif\" width=\"18\" height=\"18\" onclick=\"showemployeesselecttree('fld');\"",
				((System.Web.UI.WebControls.Literal)cell.Controls[2]).Text);
			Assert.Equal(emp.ToString(), HttpContext.Current.Session["WorkflowEmployeeID"]);
			Assert.Contains("function showemployeesselecttree(itemName)", script);
			Assert.Contains("GeneralSearch('employee',false,10,'C01,C02','status=1','select');", script);
			Assert.Contains("elements['MyForm_'+itemName+'_hd_id'].value=rtnValue.id;", script);
			Assert.Contains("__doPostBack('refresh','');", script);

			// the unit picker's script went through string.Format twice and threw FormatException
			FormItem unitField = StoreField(1, out form);
			cell = Attach(1, unitField, new ProcessFormData(form), true, out script);
			Assert.Contains("GeneralSearch('orgunit',false,10,'C01,C02','','');", script);
			// Dropping carriage returns lets the check for a literal brace followed by a line
			// break hold whichever line ending the script has.
			Assert.Contains("{\n", script.Replace("\r", ""));
			// nothing chosen yet: an empty id and an empty text
			Assert.Equal("", ((HtmlInputHidden)cell.Controls[1]).Value);
			Assert.Equal("", ((HtmlInputText)cell.Controls[0]).Value);
			// The three controls are the text input, the hidden id and the lookup literal.
			Assert.Equal(3, cell.Controls.Count);

			// a step that may only read the field gets no lookup and no script
			cell = Attach(1, unitField, null, false, out script);
			// Without edit rights only the input and the hidden id remain, with no lookup image.
			Assert.Equal(2, cell.Controls.Count);
			Assert.Null(script);
		}
	}
}
