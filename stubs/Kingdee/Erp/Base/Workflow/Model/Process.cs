// Stand-in for Kingdee.Erp.Base.Workflow.Model.Process of the XPDL workflow engine, which is not part of this repository.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Kingdee.Erp.Base.Workflow.Model
{
	/// <summary>
	/// A process definition read from an XPDL package (/Package/WorkflowProcesses/WorkflowProcess):
	/// its activities joined by their transitions, the performers of each activity, and the start
	/// activity the extended attribute StartActivity names.
	/// </summary>
	public class Process
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public Activity StartActivity { get; set; }
		internal List<Activity> Activities = new List<Activity>();

		/// <summary>Reads the package's (first) workflow process; throws when it is not one.</summary>
		internal static Process Parse(XmlDocument xpdl)
		{
			XmlElement node = xpdl.SelectSingleNode("/Package/WorkflowProcesses/WorkflowProcess") as XmlElement;
			if (node == null)
				throw new XmlException("The document holds no /Package/WorkflowProcesses/WorkflowProcess.");
			Process process = new Process();
			process.Id = node.GetAttribute("Id");
			process.Name = node.GetAttribute("Name");

			Dictionary<string, Participant> participants = new Dictionary<string, Participant>();
			foreach (XmlElement p in node.SelectNodes("Participants/Participant"))
				participants[p.GetAttribute("Id")] = Participant.Parse(p);

			Dictionary<string, Activity> activities = new Dictionary<string, Activity>();
			foreach (XmlElement a in node.SelectNodes("Activities/Activity"))
			{
				Activity activity = new Activity();
				activity.Id = a.GetAttribute("Id");
				activity.Name = a.GetAttribute("Name");
				activity.IsTool = a.SelectSingleNode("Implementation/Tool") != null;
				activity.Performers = new ParticipantCollection();
				foreach (XmlNode performer in a.SelectNodes("Performer"))
				{
					Participant participant;
					if (participants.TryGetValue(performer.InnerText.Trim(), out participant))
						activity.Performers.Add(participant);
				}
				activities[activity.Id] = activity;
				process.Activities.Add(activity);
			}
			foreach (XmlElement t in node.SelectNodes("Transitions/Transition"))
			{
				Activity from, to;
				if (activities.TryGetValue(t.GetAttribute("From"), out from) && activities.TryGetValue(t.GetAttribute("To"), out to))
					from.Next.Add(to);
			}

			XmlNode start = node.SelectSingleNode("ExtendedAttributes/ExtendedAttribute[@Name='StartActivity']");
			Activity startActivity;
			if (start == null || !activities.TryGetValue(start.InnerText.Trim(), out startActivity))
				throw new XmlException("The process " + process.Id + " names no start activity of its own.");
			process.StartActivity = startActivity;
			return process;
		}
	}
}
