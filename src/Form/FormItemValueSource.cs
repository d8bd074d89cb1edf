using System;

namespace Kingdee.ERP.HRMS.Form
{
    public class FormItemValueSource
    {
        public bool IsSystemRef() { throw new NotImplementedException(); }
        public bool IsActivityParticipant() { throw new NotImplementedException(); }
        public bool IsNotInit() { throw new NotImplementedException(); }
    }
}
