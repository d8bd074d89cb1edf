using System;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    /// <summary>
    /// A text message to one mobile number. There is no SMS gateway here: SendSms hands the text to
    /// the outbox HRMS_SmsOutbox, from which a gateway would send it. The flag is not kept.
    /// </summary>
    public class SynSendToSmsTask
    {
        private readonly string _mobile;
        private readonly string _body;

        public SynSendToSmsTask(string mobile, string body, bool v)
        {
            _mobile = mobile;
            _body = body;
        }

        public void SendSms()
        {
            DbUtils.RunCommand("INSERT INTO HRMS_SmsOutbox (ID, FMobile, FContent, FCreateTime) VALUES (?, ?, ?, ?)",
                DbUtils.MakeGuidInParam("ID", Guid.NewGuid()),
                DbUtils.MakeNVarCharInParam("FMobile", _mobile, 255),
                DbUtils.MakeTextInParam("FContent", _body),
                DbUtils.MakeDateTimeInParam("FCreateTime", DateTime.Now));
        }
    }
}
