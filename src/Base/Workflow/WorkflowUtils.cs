/*
 * Static helpers for workflow process definitions and notifications. The header getters and
 * setters read or overwrite fields under /Process/Header of a process XML document, and the
 * setters require the target node to exist. IsAllowedUpdate and DoPreUpdateProcess apply
 * publication-status rules before a definition is changed. The message methods send through
 * Message and fall back to the user named Workflow when no sender is given. The task helpers build
 * an approval link and a login link for each receiver.
 */
using System;
using System.Xml;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Utils;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 流程辅助方法。
	/// </summary>
	public class WorkflowUtils
	{
		public static string GetProcessName(XmlDocument xmlDoc)
		{
			XmlNode headNode = xmlDoc.SelectSingleNode("/Process/Header");
			return XmlUtils.GetString(headNode,"Name");
		}

		public static Guid GetProcessId(XmlDocument xmlDoc)
		{
			XmlNode headNode = xmlDoc.SelectSingleNode("/Process/Header");
			return XmlUtils.GetGuid(headNode,"Id");
		}

		public static int GetProcessVersion(XmlDocument xmlDoc)
		{
			XmlNode headNode = xmlDoc.SelectSingleNode("/Process/Header");
			return XmlUtils.GetInt32(headNode,"Version");
		}

		/// <summary>
		/// An empty PackageId selects the global package; any other ID is looked up through the
		/// factory.
		/// </summary>
		public static Package GetProcessPackage(XmlDocument xmlDoc)
		{
			XmlNode headNode = xmlDoc.SelectSingleNode("/Process/Header");
			Guid packageId = XmlUtils.GetGuid(headNode,"PackageId");
			if (packageId == Guid.Empty)
			{
				return PackageFactory.Instance.Global;
			}
			else
			{
				return PackageFactory.Instance.GetPackage(packageId);
			}
		}

		/// <summary>
		/// Sets the InnerText of an existing node. SelectSingleNode returns null when the node is
		/// absent, so the element must already be in the document.
		/// </summary>
		public static void SetProcessVersion(XmlDocument xmlDoc, int version)
		{
			XmlNode node = xmlDoc.SelectSingleNode("/Process/Header/Version");
			node.InnerText = version.ToString();
		}

		public static void SetProcessPublicationStatus(XmlDocument xmlDoc, PublicationStatus status)
		{
			XmlNode node = xmlDoc.SelectSingleNode("/Process/Header/PublicationStatus");
			// Stores the enum's integer value, not its name.
			node.InnerText = ((int)status).ToString();
		}

		public static void SetProcessId(XmlDocument xmlDoc, Guid id)
		{
			XmlNode node = xmlDoc.SelectSingleNode("/Process/Header/Id");
			node.InnerText = id.ToString();
		}

		/// <summary>
		/// Only UnderRevision and UnderTest allow updates; Released and every other status deny
		/// them.
		/// </summary>
		public static bool IsAllowedUpdate(Process process)
		{
			bool allow = false;
			switch (process.PublicationStatus)
			{
				case PublicationStatus.Released:
					allow = false;
					break;
				case PublicationStatus.UnderRevision:
					allow = true;
					break;
				case PublicationStatus.UnderTest:
					allow = true;
					break;
				default:
					allow = false;
					break;
			}
			return allow;
		}

		/// <summary>
		/// Applies the same rule as the overload above, but reads the status by process ID through
		/// ProcessFactory.
		/// </summary>
		public static bool IsAllowedUpdate(Guid processId)
		{
			bool allow = false;
			switch (ProcessFactory.Instance.GetPublicationStatus(processId))
			{
				case PublicationStatus.Released:
					allow = false;
					break;
				case PublicationStatus.UnderRevision:
					allow = true;
					break;
				case PublicationStatus.UnderTest:
					allow = true;
					break;
				default:
					allow = false;
					break;
			}
			return allow;
		}

		public static void DoPreUpdateProcess(Process process)
		{
			// Existing process instances are dropped only for a process under test; processes in
			// any other status keep theirs.
			if(process.PublicationStatus == PublicationStatus.UnderTest)
			{
				ProcessInstanceFactory.Instance.DropProcessInstance(process);
			}
		}

		/// <summary>
		/// Returns a new document whose only content is an empty ActivityInstanceData root element.
		/// </summary>
		public static XmlDocument CreateActivityInstanceData()
		{
			XmlDocument doc= new XmlDocument();
			XmlElement e = doc.CreateElement("ActivityInstanceData");
			doc.AppendChild(e);
			return doc;
		}

		public static XmlDocument CreateProcessInstanceData()
		{
			XmlDocument doc= new XmlDocument();
			XmlElement e = doc.CreateElement("ProcessInstanceData");
			doc.AppendChild(e);
			return doc;
		}

		#region 发送消息
		public static void SendTask(UserCollection addressees, string subject, string body)
		{
			User sender =  User.GetUser("Workflow");
			SendTask(addressees, sender, subject, body);
		}

		/// <summary>
		/// A null sender falls back to the Workflow user. All addressees are passed to a single
		/// SendMessages call.
		/// </summary>
		public static void SendTask(UserCollection addressees, User sender, string subject, string body)
		{
			if (sender == null)
			{
				sender = User.GetUser("Workflow");
			}

			PersonalFolder folder = sender.PersonalFolder.Drafts;
			DateTime expires = DateTime.Now.AddDays(7);
			
			Message.SendMessages(addressees, sender.ID, subject, body);		
		}

        public static void SendMessage(UserCollection addressees, string subject, string body)
        {
            User sender = User.GetUser("Workflow");
            Message.SendMessages(addressees, sender.ID, subject, body);
        }

        public static void SendMessage(UserCollection addressees, User sender, string subject, string body)
        {
            if (sender == null)
            {
                sender = User.GetUser("Workflow");
            }

            PersonalFolder folder = sender.PersonalFolder.Drafts;
            DateTime expires = DateTime.Now.AddDays(7);

            Message.SendMessages(addressees, sender.ID, subject, body);
        }
			
		/// <summary>
		/// The single-addressee variants send through SendMessageForSingle with the addressee's ID.
		/// </summary>
		public static void SendTask(User addressee, string subject, string body)
		{
			User sender =  User.GetUser("Workflow");
			PersonalFolder folder = sender.PersonalFolder.Drafts;
			DateTime expires = DateTime.Now.AddDays(7);
			
			Message.SendMessageForSingle(addressee.ID, sender.ID, subject, body);		
		}

		public static void SendTask(User addressee, User sender, string subject, string body)
		{			
			PersonalFolder folder = sender.PersonalFolder.Drafts;
			DateTime expires = DateTime.Now.AddDays(7);
			
			Message.SendMessageForSingle(addressee.ID, sender.ID, subject, body);		
		}


		/// <summary>
		/// Builds a relative link to Workflow/Approve.aspx carrying serviceDataId,
		/// activityInstanceId and dataId from the arguments, with url appended last as given. It is
		/// sent as the task URL to every receiver.
		/// </summary>
		public static void SendApproveTask(UserCollection recievers, Guid senderId, string url, 
			string title, Guid sourceId, Guid serviceDataId, Guid activityInstanceId)
		{
            string strUrl = "../Workflow/Approve.aspx?serviceDataId=" + serviceDataId 
                    + "&activityInstanceId=" + activityInstanceId + "&dataId=" 
                    + sourceId + "&url=" + url;
			SendTask(recievers, senderId, strUrl, title, sourceId);		
		}

		public static void SendTask(UserCollection recievers, Guid senderId, string url, string title, Guid sourceId)
		{
			// Sends one task per receiver, in collection order.
			for(int i=0; i < recievers.Count; i++)
			{
				SendTask(recievers[i].ID, senderId, url, title, sourceId);				
			}
		}

		public static void SendTask(Guid recieverId, Guid senderId, string url, string title, Guid sourceId)
		{	
			// The message body is a link to Login.aspx on the configured machine name with
			// resource text. The actual task link travels separately as url, together with
			// sourceId.
			string message = "<a href='" + HRMSRuntime.DbSetting.MachineName + "/Login.aspx'>" +
				HRResource.GetResource("请登录系统进行处理", "009004025545")+
				"!</a>";

			Message.SendTaskForSingle(recieverId, senderId, title, message, url, sourceId);
		}

		#endregion

	}
}
