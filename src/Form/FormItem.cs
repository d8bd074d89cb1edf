using System;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItem
    {
        public Guid Id { get; set; }
        public FormItemCollection Items { get; set; }
        public string Name { get; set; }
        public FormItemInputDataType IuputDataType { get; set; }
        public FormItemValueSource ValueSource { get; set; }
        public int SystemRefType { get; set; }
        public bool IsAllowRead(Guid guid) { throw new NotImplementedException(); }
        public bool IsAllowEdit(Guid guid) { throw new NotImplementedException(); }
        public int InputMode { get; set; }
        public bool IsInputControl() { throw new NotImplementedException(); }
        public FormItemType FormItemType { get; set; }
        public FormItemAttributeCollection Attributes { get; set; }
        public Guid SystemRefObject { get; set; }
        public bool IsKeyData { get; set; }
        public Guid KeyDataID { get; set; }
        public bool AllowNull { get; set; }
        public string SystemTableField { get; set; }
    }
}
