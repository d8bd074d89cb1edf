using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form.Html;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>Finds input elements by their HTML name (the name a radio or check box group shares).</summary>
    public class HtmlInputControlFactory
    {
        private static readonly HtmlInputControlFactory _instance = new HtmlInputControlFactory();

        private HtmlInputControlFactory()
        {
        }

        public static HtmlInputControlFactory Instance { get { return _instance; } }

        /// <summary>The id of the form's first input element with that name, or Guid.Empty.</summary>
        public Guid GetFormItemId(Form form, string name)
        {
            foreach (FormItem item in form.AllItems)
            {
                HtmlInputControl input = item as HtmlInputControl;
                if (input != null && input.InputName == name)
                    return input.Id;
            }
            return Guid.Empty;
        }

        /// <summary>The id of the stored form's first input element with that name, or Guid.Empty.</summary>
        public Guid GetFormItemId(Guid formId, string name)
        {
            DataTable table;
            DbUtils.RunSelectCommand(
                @"select a.Id from Frm_FormItems a inner join Frm_FormItemAttributes b on b.FormItemId=a.Id
					where a.FormId=? and a.FormItemType in (?,?,?,?) and b.Name='name' and b.Value=?
					order by a.Sequence", out table,
                DbUtils.MakeGuidInParam("FormId", formId),
                DbUtils.MakeInt32InParam("t1", (int)FormItemType.FormItemType_HtmlInputText),
                DbUtils.MakeInt32InParam("t2", (int)FormItemType.FormItemType_HtmlInputRadioButton),
                DbUtils.MakeInt32InParam("t3", (int)FormItemType.FormItemType_HtmlInputCheckBox),
                DbUtils.MakeInt32InParam("t4", (int)FormItemType.FormItemType_HtmlInputFile),
                DbUtils.MakeNVarCharInParam("name", name, 255));
            return table.Rows.Count == 0 ? Guid.Empty : DbUtils.GetGuidValue(table.Rows[0]["Id"]);
        }

        /// <summary>The input elements, of every stored form, that share that name (a radio or check box group).</summary>
        public FormItemCollection GetInputControlGroup(string inputName)
        {
            DataTable forms;
            DbUtils.RunSelectCommand(
                @"select distinct a.FormId from Frm_FormItems a inner join Frm_FormItemAttributes b on b.FormItemId=a.Id
					where b.Name='name' and b.Value=?", out forms,
                DbUtils.MakeNVarCharInParam("name", inputName, 255));
            FormItemCollection group = new FormItemCollection();
            foreach (DataRow row in forms.Rows)
            {
                Form form = FormFactory.Instance.GetForm(DbUtils.GetGuidValue(row["FormId"]));
                if (form == null)
                    continue;
                foreach (FormItem item in form.AllItems)
                {
                    HtmlInputControl input = item as HtmlInputControl;
                    if (input != null && input.InputName == inputName)
                        group.Add(input);
                }
            }
            return group;
        }
    }
}
