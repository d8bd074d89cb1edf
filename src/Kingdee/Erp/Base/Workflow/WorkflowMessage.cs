/*
 * Sends a workflow message to a user: PushMsg turns null text into empty strings, maps an employee
 * id to a user id through HRMS_Users when a match exists, and inserts the message under a new
 * Guid. Any failure is rethrown as a plain Exception whose text is a localized prefix plus the
 * original message. The instance properties only hold values and are not read by PushMsg.
 */
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
using Kingdee.ERP.HRMS.Common;
using System;
using System.Web;
using System.Web.UI;


namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// 工作流最新消息
	/// </summary>
	public class WorkflowMessage
	{
		internal static readonly string _WorkflowMessageName = "WorkflowMessage";

		private string _receiveId;
        private string _messageInfo;
        private string _messageSubject;

		public WorkflowMessage()
		{
			
		}

		public string ReceiverID
		{
			set
			{
				this._receiveId = value;
			}
			get
			{
				return this._receiveId;
			}
		}

        /// <summary>
        /// 消息内容
        /// </summary>
        public string MessageInfo
        {
            set
            {
                this._messageInfo = value;
            }
            get
            {
                return this._messageInfo;
            }
        }
        /// <summary>
        /// 消息主题
        /// </summary>
        public string MessageSubject
        {
            set
            {
                this._messageSubject = value;
            }
            get
            {
                return this._messageSubject;
            }
        }

        /// <summary>
        /// 发送消息（控件调用需要的时候要求传入运行时的KDConnectionInfo）
        /// </summary>
        public static void PushMsg(KDConnectionInfo connectionInfo, string receiverId, string messageInfo, string subject)
        {
            if (messageInfo == null)
            {
                messageInfo = "";
            }
            if (subject == null)
            {
                subject = "";
            }
            try
            {
                if (receiverId == null || receiverId.Length == 0)
                {
                    // Thrown inside the try, so the caller sees it with the localized prefix.
                    throw new Exception("ReceiverId is null");
                }
                string strSQL = @"SELECT ID
								FROM HRMS_Users
								WHERE FEmpID = @FEmpID";
                System.Data.DataTable dt = KDDataAccess.GetTable(connectionInfo, strSQL, new KDParameter("@FEmpID", receiverId));
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row's ID is used. With no match, receiverId stays as passed
                    // in and must itself be a Guid, or the Guid constructor below throws a
                    // FormatException that is wrapped like any other failure.
                    receiverId = dt.Rows[0][0].ToString();
                }
                Message.InsertWorkflowCommonMessage(Guid.NewGuid(), new Guid(receiverId), Guid.Empty, subject, messageInfo, true);

            }
            catch(Exception error)
            {
                // Only the inner Message text is kept, not its exception type.
                throw new Exception(HRResource.GetResource("发送消息失败：", "009004025367") + error.Message);
            }
        }

        public static void InvokePDM()
        {
            string PDMStr = (string)HttpContext.Current.Session["ProInstID&ConnInfo"];
        }

	}
}
