/*
 * Checks proxies of one employee for another: saving with their processes, enabling with mail to
 * both parties and a stored message each, copying and deleting, plus the checks that refuse
 * enabling or deleting. SmtpSink is an SMTP server on a free loopback port that records each
 * message's RCPT lines and body. SetAppSettings points the mail settings at it by rewriting the
 * config file and making the configuration be read again. The tests that sign in create an
 * HttpContext, so the class runs in the System.Web collection and clears HttpContext.Current in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.WebUI;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	/// <summary>An SMTP server on 127.0.0.1 that accepts every mail and keeps its recipients and text.</summary>
	public sealed class SmtpSink : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system choose a free port; Port reads it back from the bound endpoint.
		/// </summary>
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly List<string> Mails = new List<string>();

		public SmtpSink()
		{
			listener.Start();
			// Accepting runs on a background thread so the constructor returns at once and the
			// thread doesn't keep the test process alive.
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					// Each client is served on its own thread, so one slow session doesn't hold up
					// the next connection.
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (Exception) { } // stopped
		}

		private void Serve(TcpClient client)
		{
			try { Talk(client); }
			catch (IOException) { } // the client went away
		}

		private void Talk(TcpClient client)
		{
			using (client)
			using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 sink");
				StringBuilder mail = new StringBuilder();
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// The verb is the first four characters in upper case; a line shorter than
					// four is taken whole.
					string verb = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
					if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
					// Only the RCPT lines of the envelope are kept, with the body, which is how
					// the test finds the recipients' addresses.
					if (verb == "RCPT") mail.AppendLine(line);
					// Every other command but QUIT and DATA is answered 250 without being looked
					// at.
					if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
					writer.WriteLine("354 go on");
					// Body lines are taken up to the line holding only a dot, which ends the mail.
					while ((line = reader.ReadLine()) != null && line != ".")
						mail.AppendLine(line);
					// Locked because each connection adds to the same list from its own thread.
					lock (Mails) Mails.Add(mail.ToString());
					// Cleared so a second DATA on the same connection starts a new mail with its
					// own recipients.
					mail.Clear();
					writer.WriteLine("250 kept");
				}
			}
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}

	[Collection("System.Web")] // creates an HttpContext and rewrites the config file
	public class ProxyTests
	{
		/// <summary>An employee with an account and an e-mail address; gives the user id.</summary>
		private static Guid AddPerson(Guid employee, string name)
		{
			// The name serves as code, name, account and the local part of the mail address, so
			// each person's mails can be told apart.
			Guid user = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO HM_Employees (EM_ID, Code, Name, Email) VALUES (?, ?, ?, ?)", DbUtils.MakeGuidInParam("", employee),
				DbUtils.MakeNVarCharInParam("", name, 50), DbUtils.MakeNVarCharInParam("", name, 100),
				DbUtils.MakeNVarCharInParam("", name + "@example.com", 100));
			AddAccount(user, name, name, employee);
			return user;
		}

		/// <summary>A request whose session holds the user, as after sign-in.</summary>
		private static void SignIn(Guid user)
		{
			NewRequest();
			WebUtils.CurrentUser = User.GetUser(user);
		}

		[Fact]
		public void PX1_ProxyForTwoProcessesIsSavedEnabledWithMailToBothCopiedAndDeleted()
		{
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid agent = Guid.NewGuid(), principal = Guid.NewGuid();
			AddPerson(agent, "agent" + tag);
			Guid principalUser = AddPerson(principal, "principal" + tag);
			Guid leave = InsertProcess("Leave " + tag), travel = InsertProcess("Travel " + tag);
			using (SmtpSink smtp = new SmtpSink())
			try
			{
				SignIn(principalUser);
				// The mail settings have to point at the sink before ChangeToEnable sends.
				SetAppSettings("SmtpHost", "127.0.0.1", "SmtpPort", smtp.Port.ToString(), "MailFrom", "hr@example.com");

				ProxyInfo info = new ProxyInfo { AgentID = agent, PrincipalID = principal, CreatorID = principal, Note = "holiday",
					StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(7) };
				info.ProcessList.Add(leave);
				info.ProcessList.Add(travel);
				info.Save();

				ProxyInfo saved = new Proxy().GetProxyInfo(info.ID);
				Assert.Equal("agent" + tag, saved.Agent);
				Assert.Equal("principal" + tag, saved.Principal);
				Assert.Equal(2, saved.ProcessList.Count);
				string message;
				// The message is passed to Assert so a refusal shows its reason.
				Assert.True(saved.CheckedChangeToEnable(out message), message);

				saved.ChangeToEnable();
				Assert.Equal(ProxyStatus.Started, new Proxy().GetProxyInfo(info.ID).Status);
				// Two mails whose recipient lines hold both the agent's and the principal's
				// address, and two messages stored with the signed-in principal as sender.
				Assert.Equal(2, smtp.Mails.Count);
				string mails = string.Join("\n", smtp.Mails);
				Assert.Contains("<agent" + tag + "@example.com>", mails);
				Assert.Contains("<principal" + tag + "@example.com>", mails);
				Assert.Equal(2, Count("SELECT COUNT(*) FROM HRMS_Messages WHERE FSenderID = ?", principalUser));

				// The copy is saved under a new id, back in Planning, with the same agent and both
				// process links.
				ProxyInfo copy = saved.Copy().CopyAndSave();
				ProxyInfo stored = new Proxy().GetProxyInfo(copy.ID);
				Assert.NotEqual(info.ID, copy.ID);
				Assert.Equal(ProxyStatus.Planning, stored.Status);
				Assert.Equal(agent, stored.AgentID);
				Assert.Equal(2, ProcessLinks(copy.ID));
				Assert.True(stored.CheckedDelete(out message), message);

				// Deleting the copy removes its process links and leaves the two of the original.
				stored.Delete();
				Assert.Null(new Proxy().GetProxyInfo(copy.ID));
				Assert.Equal(0, ProcessLinks(copy.ID));
				Assert.Equal(2, ProcessLinks(info.ID));
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		[Fact]
		public void ProxyLoadedAndSavedAgainKeepsItsProcesses()
		{
			Guid agent = Guid.NewGuid(), principal = Guid.NewGuid();
			AddPerson(agent, "a" + agent.ToString("N").Substring(0, 8));
			AddPerson(principal, "p" + principal.ToString("N").Substring(0, 8));
			ProxyInfo info = new ProxyInfo { AgentID = agent, PrincipalID = principal, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(3) };
			info.ProcessList.Add(Guid.NewGuid());
			info.Save();

			ProxyInfo loaded = new Proxy().GetProxyInfo(info.ID);
			loaded.EndDate = DateTime.Today.AddDays(5);
			loaded.Save();

			// Loading and saving again keeps exactly one process link, neither losing nor doubling
			// it.
			Assert.Equal(1, ProcessLinks(info.ID));
			Assert.Equal(DateTime.Today.AddDays(5), new Proxy().GetProxyInfo(info.ID).EndDate);
		}

		[Fact]
		public void ProxyWithoutProcessesOrEndedOrExpiredCannotBeEnabledAndOnlyAPlanCanBeDeleted()
		{
			// Built in memory only: none has no processes, ended is Stopped and ends today,
			// expired is Expired.
			ProxyInfo none = new ProxyInfo { ID = Guid.NewGuid(), EndDate = DateTime.Today.AddDays(1) };
			ProxyInfo ended = new ProxyInfo { ID = Guid.NewGuid(), EndDate = DateTime.Today, Status = ProxyStatus.Stopped };
			ProxyInfo expired = new ProxyInfo { ID = Guid.NewGuid(), EndDate = DateTime.Today.AddDays(1), Status = ProxyStatus.Expired };
			ended.ProcessList.Add(Guid.NewGuid());
			expired.ProcessList.Add(Guid.NewGuid());
			string message;

			Assert.False(none.CheckedChangeToEnable(out message));
			Assert.False(ended.CheckedChangeToEnable(out message));
			Assert.False(expired.CheckedChangeToEnable(out message));
			// A planned proxy can be deleted even with no processes; a stopped one can't.
			Assert.True(none.CheckedDelete(out message));
			Assert.False(ended.CheckedDelete(out message));
		}

		/// <summary>Writes appSettings into this program's config file and has them read again.</summary>
		private static void SetAppSettings(params string[] keysAndValues)
		{
			// The file is the one the running program's configuration is read from.
			ExeConfigurationFileMap file = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
			Configuration config = ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None);
			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				config.AppSettings.Settings.Remove(keysAndValues[i]);
				config.AppSettings.Settings.Add(keysAndValues[i], keysAndValues[i + 1]);
			}
			// Only the changed sections are written back.
			config.Save(ConfigurationSaveMode.Modified);
			ConfigurationManager.RefreshSection("appSettings");
			// Mono's client configuration ignores RefreshSection and keeps the file it has read: it reads it again
			FieldInfo systemField = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
			// Where the field isn't there, each step stays null and nothing is reset.
			object system = systemField == null ? null : systemField.GetValue(null);
			FieldInfo cached = system == null ? null : system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
			if (cached != null) cached.SetValue(system, null);
		}

		private static int ProcessLinks(Guid proxyId)
		{
			// Counts the process links stored for the proxy.
			return Count("SELECT COUNT(*) FROM HR_WF_ProxyProcess WHERE FProxyID = ?", proxyId);
		}

		private static Guid InsertProcess(string name)
		{
			Guid id = Guid.NewGuid();
			// Only the id, name and creation time are filled in.
			DbUtils.RunCommand("INSERT INTO t_wf_DefProcess (FProcessID, FName, FCreateDate) VALUES (?, ?, ?)",
				DbUtils.MakeGuidInParam("", id), DbUtils.MakeNVarCharInParam("", name, 255), DbUtils.MakeDateTimeInParam("", DateTime.Now));
			return id;
		}
	}
}
