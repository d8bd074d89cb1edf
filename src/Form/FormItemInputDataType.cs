/*
 * Wraps an item's stored data-type number and tests it against the IuputDataType values. A number
 * outside those values makes every check false, and Value can be changed after construction.
 */
using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>The data type of an input item, one of IuputDataType.</summary>
    public class FormItemInputDataType
    {
        public FormItemInputDataType(int value)
        {
            Value = value;
        }

        public int Value { get; set; }
        public bool IsString() { return Value == (int)IuputDataType.String; }
        public bool IsNumber() { return Value == (int)IuputDataType.Number; }
        public bool IsDate() { return Value == (int)IuputDataType.Date; }
        public bool IsTime() { return Value == (int)IuputDataType.Time; }
        public bool IsDateTime() { return Value == (int)IuputDataType.DateTime; }
    }
}
