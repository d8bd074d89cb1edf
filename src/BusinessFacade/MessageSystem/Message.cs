using System;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    public class Message
    {
        public static void InsertWorkflowCommonMessage(Guid guid1, Guid guid2, Guid empty, string subject, string messageInfo, bool v) { throw new NotImplementedException(); }
        public static void SendMessages(UserCollection participants, System.Guid iD, string subject, string messageBody) { throw new NotImplementedException(); }
        public static void SendTasks(UserCollection participants, System.Guid iD, string subject, string messageBody, string v, Guid id) { throw new NotImplementedException(); }
        public static void SendMessageForSingle(System.Guid iD1, System.Guid iD2, string subject, string body) { throw new NotImplementedException(); }
        public static void SendTaskForSingle(Guid recieverId, Guid senderId, string title, string message, string url, Guid sourceId) { throw new NotImplementedException(); }
        /// <summary>
        /// Keeps an alert (id, receiver user, sender user, title, HTML content) for the receiver in
        /// HRMS_Messages. The flag is not kept (its one caller passes false and mails by itself).
        /// </summary>
        public static void InsertAlertMessage(Guid guid, System.Guid iD1, System.Guid iD2, string mailtitle, string mailcontent, bool v)
        {
            Kingdee.ERP.HRMS.Data.DbUtils.RunCommand(
                "INSERT INTO HRMS_Messages (ID, FReceiverID, FSenderID, FTitle, FContent, FKind, FCreateTime) VALUES (?, ?, ?, ?, ?, 'alert', ?)",
                Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", guid),
                Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", iD1),
                Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("", iD2),
                Kingdee.ERP.HRMS.Data.DbUtils.MakeNVarCharInParam("", mailtitle, 500),
                Kingdee.ERP.HRMS.Data.DbUtils.MakeTextInParam("", mailcontent),
                Kingdee.ERP.HRMS.Data.DbUtils.MakeDateTimeInParam("", DateTime.Now));
        }
    }
}
