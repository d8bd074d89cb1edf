/*
 * Turns Frm_FormItems rows into typed form item objects and finds items inside forms. The lookups
 * by row, by id and by name each take or load a whole form through FormFactory and then scan its
 * AllItems. The item returned is therefore the one already wired into that form's tree, with its
 * children. CreateFormItem only fills one item's own fields from its row; attributes and children
 * are added afterwards.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Form.Html;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>Builds form items from their Frm_FormItems rows and finds stored items.</summary>
    public class FormItemFactory
    {
        private static readonly FormItemFactory _instance = new FormItemFactory();

        private FormItemFactory()
        {
        }

        public static FormItemFactory Instance { get { return _instance; } }

        /// <summary>The item of that row of form.AllItemsDataTable.</summary>
        public FormItem GetFormItem(DataRow dataRow, Form form)
        {
            // Only the row's Id is used, so the result is the item object already in the form, not
            // a new one built from the row.
            return Find(form, DbUtils.GetGuidValue(dataRow["Id"]), null);
        }

        /// <summary>The stored item with that id, with its children; null when there is none.</summary>
        public FormItem GetFormItem(Guid itemID)
        {
            object formId = DbUtils.RunScalarCommand("select FormId from Frm_FormItems where Id=?",
                DbUtils.MakeGuidInParam("Id", itemID));
            // A null scalar result ends the lookup with null. Otherwise the owning form is loaded
            // whole, so the item comes attached to its children.
            if (formId == null)
                return null;
            return Find(FormFactory.Instance.GetForm(DbUtils.GetGuidValue(formId)), itemID, null);
        }

        /// <summary>The first item of the form with that name; null when there is none.</summary>
        public FormItem GetFormItem(Guid formId, string name)
        {
            // The id is ignored because a non-null name makes Find compare names. With duplicate
            // names, the first item in AllItems order wins.
            return Find(FormFactory.Instance.GetForm(formId), Guid.Empty, name);
        }

        private static FormItem Find(Form form, Guid id, string name)
        {
            if (form == null)
                return null;
            foreach (FormItem item in form.AllItems)
            {
                // A null name switches to matching by id, so GetFormItem(formId, null) looks for
                // an item whose Id is Guid.Empty.
                if (name == null ? item.Id == id : item.Name == name)
                    return item;
            }
            return null;
        }

        /// <summary>An item of the class its FormItemType names, without attributes and children.</summary>
        internal FormItem CreateFormItem(DataRow row)
        {
            // The stored integer is cast without a range check; any value without its own case
            // below gets the default branch.
            FormItemType type = (FormItemType)DbUtils.GetInt32Value(row["FormItemType"]);
            FormItem item;
            switch (type)
            {
                case FormItemType.FormItemType_Literal:
                    item = new Literal { Text = DbUtils.GetValue(row["Text"]) as string };
                    break;
                case FormItemType.FormItemType_HtmlTable: item = new HtmlTable(); break;
                case FormItemType.FormItemType_HtmlTableRow: item = new HtmlTableRow(); break;
                case FormItemType.FormItemType_HtmlTableCell: item = new HtmlTableCell(); break;
                case FormItemType.FormItemType_HtmlInputText: item = new HtmlInputText(); break;
                case FormItemType.FormItemType_HtmlInputRadioButton: item = new HtmlInputRadioButton(); break;
                case FormItemType.FormItemType_HtmlInputCheckBox: item = new HtmlInputCheckBox(); break;
                case FormItemType.FormItemType_HtmlInputFile: item = new HtmlInputFile(); break;
                case FormItemType.FormItemType_HtmlImage: item = new HtmlImage(); break;
                case FormItemType.FormItemType_HtmlSelect: item = new HtmlSelect(); break;
                case FormItemType.FormItemType_HtmlTextArea: item = new HtmlTextArea(); break;
                // FormItemType_HtmlGeneric and unknown numbers both become an HtmlGenericControl.
                default: item = new HtmlGenericControl(); break;
            }
            // A Literal is not an HtmlControl and gets no tag name; its Text was read above
            // instead.
            HtmlControl element = item as HtmlControl;
            if (element != null)
                element.TagName = DbUtils.GetStringValue(row["TagName"]);
            // The raw stored type is kept even when the object built is generic.
            item.FormItemType = type;
            item.Id = DbUtils.GetGuidValue(row["Id"]);
            item.ParentId = DbUtils.GetGuidValue(row["ParentId"]);
            item.Name = DbUtils.GetValue(row["Name"]) as string;
            item.IuputDataType = new FormItemInputDataType(DbUtils.GetInt32Value(row["InputDataType"]));
            item.ValueSource = new FormItemValueSource(DbUtils.GetInt32Value(row["ValueSource"]));
            item.InputMode = DbUtils.GetInt32Value(row["InputMode"]);
            item.SystemRefType = DbUtils.GetInt32Value(row["SystemRefType"]);
            item.SystemRefObject = DbUtils.GetGuidValue(row["SystemRefObject"]);
            item.SystemTableField = DbUtils.GetStringValue(row["SystemTableField"]);
            item.KeyDataID = DbUtils.GetGuidValue(row["KeyDataID"]);
            bool allowNull;
            DbUtils.GetValue(row, "AllowNull", out allowNull);
            item.AllowNull = allowNull;
            return item;
        }
    }
}
