using System;
using System.Configuration;
using System.Net.Mail;
using System.Text;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.MessageSystem
{
	/// <summary>
	/// Sends one HTML mail from a user to a user, at once, by SMTP to the server that appSettings
	/// names: SmtpHost, SmtpPort (default 25) and MailFrom (the sender address; the mail shows the
	/// sender's name). The receiver's address is his employee's e-mail (HM_Employees.Email). Without
	/// a server or an address nothing is sent.
	/// </summary>
	public class SynSendToEmailTask
	{
		private readonly Guid senderId;
		private readonly Guid receiverId;
		private readonly string title;
		private readonly string content;
		private readonly string senderName;

		public SynSendToEmailTask(System.Guid senderId, System.Guid receiverId, string mailtitle, string mailcontent, string senderName)
		{
			this.senderId = senderId;
			this.receiverId = receiverId;
			title = mailtitle;
			content = mailcontent;
			this.senderName = senderName;
		}

		public void SendEmail()
		{
			string host = ConfigurationManager.AppSettings["SmtpHost"];
			string address = DbUtils.GetStringValue(DbUtils.RunScalarCommand(
				"SELECT e.Email FROM HRMS_Users u JOIN HM_Employees e ON e.EM_ID = u.FEmpID WHERE u.ID = ?",
				DbUtils.MakeGuidInParam("", receiverId)));
			if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(address))
				return;
			string port = ConfigurationManager.AppSettings["SmtpPort"];
			using (MailMessage mail = new MailMessage(new MailAddress(ConfigurationManager.AppSettings["MailFrom"], senderName), new MailAddress(address)))
			using (SmtpClient client = new SmtpClient(host, string.IsNullOrEmpty(port) ? 25 : int.Parse(port)))
			{
				mail.Subject = title;
				mail.SubjectEncoding = Encoding.UTF8;
				mail.Body = content;
				mail.BodyEncoding = Encoding.UTF8;
				mail.IsBodyHtml = true;
				client.Send(mail);
			}
		}
	}
}
