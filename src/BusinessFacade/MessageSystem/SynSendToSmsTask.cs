using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    public class SynSendToSmsTask
    {
        public SynSendToSmsTask(string mobile, string body, bool v) { throw new NotImplementedException(); }
        public void SendSms() { throw new NotImplementedException(); }
    }
}
