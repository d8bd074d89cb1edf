/*
 * Represents one participant of a workflow process as public fields that round-trip through a data
 * row: the DataRow constructor reads the same columns that CopyTo writes, with the type kept as an
 * integer. The owning process is fetched lazily through ProcessFactory and cached. XML export adds
 * a display name resolved by ParticipantUtils, and the per-activity description is read from
 * Wf_ActivityParticipants by query. The nested Relation class supplies fixed relation instances,
 * each with a constant Guid and three localized names.
 */
using System;
using System.Xml;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.DataGate;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 活动参与者。
	/// </summary>
	public class Participant: IEntry
	{
		public Guid Id;
		public string Name;
		public string Description;
		public ParticipantType Type;
		public Guid ParticipantId;
		public Guid ProcessId;

		private Process _process = null;

		public Participant()
		{
		}

		/// <summary>
		/// Expects a row with columns Id, Name, Description, ParticipantId, ProcessId and
		/// ParticipantType. The last is read as an integer and cast to ParticipantType, so a number
		/// with no matching enum member still yields a value.
		/// </summary>
		public Participant(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow, "Id", out Id);
			DbUtils.GetValue(dataRow, "Name", out Name);
			DbUtils.GetValue(dataRow, "Description", out Description);
			DbUtils.GetValue(dataRow, "ParticipantId", out ParticipantId);
			DbUtils.GetValue(dataRow, "ProcessId", out ProcessId);
			Type = (ParticipantType)DbUtils.GetInt32Value(dataRow["ParticipantType"]);
		}

		#region IEntry 成员

		/// <summary>
		/// Explicit implementation, so ID is reachable only through an IEntry reference, and it
		/// returns the same Guid as Id.
		/// </summary>
		Guid IEntry.ID
		{
			get { return Id; }
		}

		#endregion

		public Process Process
		{
			get
			{
				// Loaded on first read and cached; a later change to ProcessId does not reload the
				// cached process.
				if (_process == null)
				{
					_process = ProcessFactory.Instance.GetProcess(ProcessId);
				}
				return _process;
			}
		}

		/// <summary>
		/// Writes the same columns the DataRow constructor reads, storing Type as its integer
		/// value, so a participant written out and read back keeps its fields.
		/// </summary>
		public void CopyTo(DataRow dataRow)
		{
			dataRow["Id"] = Id;
			dataRow["Name"] = Name;
			dataRow["Description"] = Description;
			dataRow["ParticipantId"] = ParticipantId;
			dataRow["ProcessId"] = ProcessId;
			dataRow["ParticipantType"] = (int)Type;
		}

		/// <summary>
		/// Child elements are appended in a fixed order: Id, Name, Description, ParticipantType,
		/// ParticipantName, then ParticipantId.
		/// </summary>
		public XmlElement ExportXml(XmlDocument xmlDoc)
		{
			XmlElement objNode = xmlDoc.CreateElement("Participant");
			objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", Id));
			objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", Name));
			objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Description", Description));
			objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ParticipantType", (int)Type));
			string participantName = ParticipantUtils.GetParticipantName(this);
			// A null display name aborts the export with an exception whose message is the
			// participant's Name, before ParticipantId is added, so no element is returned.
			if (participantName != null)
			{
				objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ParticipantName", participantName));
			}
			else
			{
				throw new Exception(this.Name);
			}
			objNode.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ParticipantId", ParticipantId));
			return objNode;
		}

		public string GetDescriptionInfo(Activity activity)
		{
			// The placeholders are unnamed, so the two parameters are passed in the order they
			// appear in the query, and the scalar result goes through GetStringValue.
			string strSql = @"
				SELECT Description
					FROM Wf_ActivityParticipants
						WHERE (ParticipantId = ?) 
							AND (ActivityId = ?) AND (ProcessId = ?)
					";
			object value = new DbInfo().RunScalarCommand(strSql, 
				DbUtils.MakeGuidInParam("ParticipantId", Id), 
				DbUtils.MakeGuidInParam("ActivityId", activity.Id),
				DbUtils.MakeGuidInParam("ProcessId", ProcessId));
			return DbUtils.GetStringValue(value);
		}

    /// <summary>
    /// The private constructor means the only instances are the ones the static properties below
    /// create.
    /// </summary>
    public class Relation
    {
      public Guid Id;
      public string Name;
      public string Name_CHT;
      public string Name_EN;

      private static Relation _supervisor = null;

      private static Relation _upSupervisor = null;

      private static Relation _self = null;

      private static Relation _selfOrganization = null;

      private static Relation _workmate = null;

      private static Relation _subOrdinate = null;

      private Relation()
      {
      }

      public static Relation UpSupervisor
      {
        get
        {
          // Built on first access and then reused, so each property returns the same instance on
          // every later call.
          if (_upSupervisor == null)
          {
            _upSupervisor = new Relation();
            _upSupervisor.Id = new Guid("5DB0E580-29A2-443C-BBBC-0AAE3EA11FA3");
            _upSupervisor.Name = "间接上级";
            _upSupervisor.Name_CHT = "間接上級";
            _upSupervisor.Name_EN = "Indirect Superior";
          }
          return _upSupervisor;
        }
      }

      public static Relation Supervisor
      {
        get
        {
          if (_supervisor == null)
          {
            _supervisor = new Relation();
            _supervisor.Id = new Guid("25E3E848-464F-4C11-9803-0028C87CD8B7");
            _supervisor.Name = "直接上级";
            _supervisor.Name_CHT = "直接上級";
            _supervisor.Name_EN = "Direct Superior";
          }
          return _supervisor;
        }
      }
      public static Relation Self
      {
        get
        {
          if (_self == null)
          {
            _self = new Relation();
            _self.Id = new Guid("2AEC7433-2597-4394-8DF5-417F739F1013");
            _self.Name = "本人";
            _self.Name_CHT = "本人";
            _self.Name_EN = "Self";
          }
          return _self;
        }
      }

      public static Relation SelfOrganization
      {
        get
        {
          if (_selfOrganization == null)
          {
            _selfOrganization = new Relation();
            _selfOrganization.Id = new Guid("2AEC7433-2597-4394-8DF5-417F739F1013");
            //本组织单元标识
            _selfOrganization.Name = "本组织单元";
            _selfOrganization.Name_CHT = "本組織單元";
            _selfOrganization.Name_EN = "Self Organization";
          }
          return _selfOrganization;
        }
      }

      public static Relation Workmate
      {
        get
        {
          if (_workmate == null)
          {
            _workmate = new Relation();
            _workmate.Id = new Guid("14B611E3-F589-4302-8DEB-7A381E9E3A47");
            _workmate.Name = "同级";
            _workmate.Name_CHT = "同級";
            _workmate.Name_EN = "Same Position";
          }
          return _workmate;
        }
      }
      public static Relation Subordinate
      {
        get
        {
          if (_subOrdinate == null)
          {
            _subOrdinate = new Relation();
            _subOrdinate.Id = new Guid("C9A07D08-CB67-4B46-889F-A87584746B80");
            _subOrdinate.Name = "直接下级";
            _subOrdinate.Name_CHT = "直接下級";
            _subOrdinate.Name_EN = "Direct Subordinate";
          }
          return _subOrdinate;
        }
      }


    }
	}
}
