using System;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>
    /// Where an input item's value comes from (column Frm_FormItems.ValueSource): not set yet (a form
    /// with such an input is not complete), typed in by a step's participant, or a system reference
    /// (FormItem.SystemRefType / SystemRefObject).
    /// </summary>
    public class FormItemValueSource
    {
        public const int NotInit = 0;
        public const int ActivityParticipant = 1;
        public const int SystemRef = 2;

        private readonly int _value;

        public FormItemValueSource(int value)
        {
            _value = value;
        }

        public bool IsSystemRef() { return _value == SystemRef; }
        public bool IsActivityParticipant() { return _value == ActivityParticipant; }
        public bool IsNotInit() { return _value == NotInit; }
    }
}
