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

namespace WorkflowBF.Tests
{
	/// <summary>Pickers and system references of workflow forms, for the designer and the form page.</summary>
	public class WebFormTests
	{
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
			Assert.DoesNotContain(employees, list.ToArray());
			Assert.Null(SystemDataTreeManager.Instance[16]);
			Assert.Throws<ArgumentException>(() => SystemDataTreeManager.Instance.Register(new SystemYesOrNoList()));
		}

		[Fact]
		public void WF6_CatalogueOfSystemReferencesAsTreeXml()
		{
			Guid table = Guid.NewGuid(), field = Guid.NewGuid(), lockedRef = Guid.NewGuid();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			DbUtils.RunCommand("INSERT INTO HRMS_Tables (ID, Name, Name_EN, Name_CHT, sys_table_name, category, TableType, IsView) VALUES (?, ?, ?, ?, ?, 'Human.Employee', 1, 0)",
				DbUtils.MakeGuidInParam("", table), DbUtils.MakeNVarCharInParam("", "家庭" + tag, 50), DbUtils.MakeNVarCharInParam("", "Family " + tag, 50),
				DbUtils.MakeNVarCharInParam("", "家庭" + tag, 50), DbUtils.MakeNVarCharInParam("", "HM_Family" + tag, 50));
			DbUtils.RunCommand("INSERT INTO HRMS_Fields (ID, TableID, Name, Name_EN, Name_CHT, sys_field_name_, FIsWorkFlowLock) VALUES (?, ?, '配偶', 'Spouse', '配偶', 'Spouse', 0), (?, ?, '关系', 'Relation', '關係', 'Relation', 1)",
				DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", table), DbUtils.MakeGuidInParam("", lockedRef), DbUtils.MakeGuidInParam("", table));
			DbUtils.RunCommand("UPDATE HRMS_Fields SET reffieldid = ?, refshowfieldid = ? WHERE ID = ?",
				DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", field), DbUtils.MakeGuidInParam("", lockedRef));

			XmlDocument en = new XmlDocument();
			en.LoadXml(SystemDataRefManager.Instance.GetSysDataXml("en"));
			XmlDocument zh = new XmlDocument();
			zh.LoadXml(SystemDataRefManager.Instance.GetSysDataXml("zh-chs"));

			XmlNodeList common = en.SelectNodes("/TreeViewData/TreeNode/TreeNode[@ID='*0']/TreeNode");
			Assert.Equal(17, common.Count);
			Assert.Equal("Emp. Name", en.SelectSingleNode("//TreeNode[@ID='1']/@Text").Value);
			// the dictionary column reference (14) and the interview (100) have no name: they stand under their own nodes
			Assert.Null(en.SelectSingleNode("//TreeNode[@ID='14']"));
			Assert.Null(en.SelectSingleNode("//TreeNode[@ID='100']"));
			XmlNode family = en.SelectSingleNode("//TreeNode[@ID='**1']/TreeNode[@ID='HM_Family" + tag + "']");
			Assert.Equal("Family " + tag, family.Attributes["Text"].Value);
			Assert.Equal("UnRefUnLock", family.SelectSingleNode("TreeNode[@ID='Spouse$HM_Family" + tag + "']/@Tag").Value);
			Assert.Equal("RefLock", family.SelectSingleNode("TreeNode[@ID='Relation$HM_Family" + tag + "']/@Tag").Value);
			Assert.Equal("家庭" + tag, zh.SelectSingleNode("//TreeNode[@ID='HM_Family" + tag + "']/@Text").Value);
			Assert.Equal("员工的名称", zh.SelectSingleNode("//TreeNode[@ID='1']/@Text").Value);
			Assert.NotNull(en.SelectSingleNode("//TreeNode[@ID='**3']/TreeNode[@ID='interviewee.name']"));
		}
	}
}
