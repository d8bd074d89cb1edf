using System;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
    /// <summary>
    /// Internal messages, tasks and alerts, kept in HRMS_Messages for their receivers (HRMS_Users
    /// ids). A task also names the page that handles it and the object it is about.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Keeps a workflow message (id, receiver user, sender user or Guid.Empty, subject, text)
        /// for the receiver. The flag is not kept (its one caller passes true).
        /// </summary>
        public static void InsertWorkflowCommonMessage(Guid id, Guid receiverId, Guid senderId, string subject, string messageInfo, bool v)
        {
            Insert(id, receiverId, senderId, subject, messageInfo, "message", null, Guid.Empty);
        }

        /// <summary>One message to each of the users.</summary>
        public static void SendMessages(UserCollection participants, System.Guid senderId, string subject, string messageBody)
        {
            foreach (User user in participants)
            {
                SendMessageForSingle(user.ID, senderId, subject, messageBody);
            }
        }

        /// <summary>One task to each of the users: url is the page that handles it, id the object it is about.</summary>
        public static void SendTasks(UserCollection participants, System.Guid senderId, string subject, string messageBody, string url, Guid sourceId)
        {
            foreach (User user in participants)
            {
                SendTaskForSingle(user.ID, senderId, subject, messageBody, url, sourceId);
            }
        }

        public static void SendMessageForSingle(System.Guid receiverId, System.Guid senderId, string subject, string body)
        {
            Insert(Guid.NewGuid(), receiverId, senderId, subject, body, "message", null, Guid.Empty);
        }

        public static void SendTaskForSingle(Guid recieverId, Guid senderId, string title, string message, string url, Guid sourceId)
        {
            Insert(Guid.NewGuid(), recieverId, senderId, title, message, "task", url, sourceId);
        }

        /// <summary>
        /// Keeps an alert (id, receiver user, sender user, title, HTML content) for the receiver in
        /// HRMS_Messages. The flag is not kept (its one caller passes false and mails by itself).
        /// </summary>
        public static void InsertAlertMessage(Guid id, System.Guid receiverId, System.Guid senderId, string mailtitle, string mailcontent, bool v)
        {
            Insert(id, receiverId, senderId, mailtitle, mailcontent, "alert", null, null);
        }

        /// <summary>sourceId: a Guid, or null for none.</summary>
        private static void Insert(Guid id, Guid receiverId, Guid senderId, string title, string content, string kind, string url, object sourceId)
        {
            DbUtils.RunCommand(
                "INSERT INTO HRMS_Messages (ID, FReceiverID, FSenderID, FTitle, FContent, FKind, FCreateTime, FUrl, FSourceID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)",
                DbUtils.MakeGuidInParam("ID", id),
                DbUtils.MakeGuidInParam("FReceiverID", receiverId),
                DbUtils.MakeGuidInParam("FSenderID", senderId),
                DbUtils.MakeNVarCharInParam("FTitle", title, 500),
                DbUtils.MakeTextInParam("FContent", content),
                DbUtils.MakeNVarCharInParam("FKind", kind, 20),
                DbUtils.MakeDateTimeInParam("FCreateTime", DateTime.Now),
                DbUtils.MakeNVarCharInParam("FUrl", url, 1000),
                DbUtils.MakeInParam("FSourceID", sourceId));
        }
    }
}
