using System;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemInputDataType
    {
        public int Value { get; set; }
        public bool IsString() { throw new NotImplementedException(); }
        public bool IsNumber() { throw new NotImplementedException(); }
        public bool IsDate() { throw new NotImplementedException(); }
        public bool IsTime() { throw new NotImplementedException(); }
        public bool IsDateTime() { throw new NotImplementedException(); }
    }
}
