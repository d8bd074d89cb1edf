using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>
    /// A node of a stored form (a row of Frm_FormItems): an HTML element, or the text between elements
    /// (Literal), with its children, its HTML attributes (Frm_FormItemAttributes) and, for an input, how
    /// the workflow fills it. Each step (activity) may read and/or edit an item (Frm_FormItemActivities).
    /// FormItemFactory builds items; FormFactory builds a form's tree.
    /// </summary>
    public class FormItem
    {
        private readonly FormItemCollection _items = new FormItemCollection();
        private readonly FormItemAttributeCollection _attributes = new FormItemAttributeCollection();

        public Guid Id { get; internal set; }
        internal Guid ParentId { get; set; }
        public FormItemCollection Items { get { return _items; } }
        public string Name { get; internal set; }
        public FormItemInputDataType IuputDataType { get; internal set; }
        public FormItemValueSource ValueSource { get; internal set; }

        /// <summary>Index of the system reference (SystemDataRefManager) that fills the item.</summary>
        public int SystemRefType { get; internal set; }

        public bool IsAllowRead(Guid activityId) { return HasRight("AllowRead", activityId); }
        public bool IsAllowEdit(Guid activityId) { return HasRight("AllowEdit", activityId); }

        private bool HasRight(string column, Guid activityId)
        {
            object allowed = DbUtils.RunScalarCommand(
                "select " + column + " from Frm_FormItemActivities where FormItemId=? and ActivityId=?",
                DbUtils.MakeGuidInParam("FormItemId", Id),
                DbUtils.MakeGuidInParam("ActivityId", activityId));
            return allowed != null && allowed != DBNull.Value && Convert.ToBoolean(allowed);
        }

        /// <summary>Index of the picker (InputMode, SystemDataTreeManager) the item uses.</summary>
        public int InputMode { get; internal set; }

        /// <summary>True for the items that take a value: text, text area, radio button, check box, select.</summary>
        public bool IsInputControl()
        {
            switch (FormItemType)
            {
                case FormItemType.InputText:
                case FormItemType.TextArea:
                case FormItemType.Radio:
                case FormItemType.CheckBox:
                case FormItemType.Select:
                    return true;
                default:
                    return false;
            }
        }

        public FormItemType FormItemType { get; internal set; }
        public FormItemAttributeCollection Attributes { get { return _attributes; } }

        /// <summary>The process key data (ProcessFormKeyData) a system reference reads from.</summary>
        public Guid SystemRefObject { get; internal set; }

        public bool IsKeyData { get { return KeyDataID != Guid.Empty; } }

        /// <summary>The process key data (Wf_ProcesseVariants.Id) the item's value is bound to.</summary>
        public Guid KeyDataID { get; internal set; }
        public bool AllowNull { get; internal set; }

        /// <summary>The employee field the item shows or writes back, as table.column (e.g. HM_Employees.Code).</summary>
        public string SystemTableField { get; internal set; }
    }
}
