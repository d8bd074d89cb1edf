using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    public class SynSendToEmailTask
    {
        public SynSendToEmailTask(System.Guid iD1, System.Guid iD2, string mailtitle, string mailcontent, string name) { throw new NotImplementedException(); }
        public void SendEmail() { throw new NotImplementedException(); }
    }
}
