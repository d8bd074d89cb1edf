/*
 * Holds one training record for TR_EmpTrainNote: a caller fills the properties, then calls Save,
 * which always inserts a new row and never updates one. Object-typed properties pass through
 * Value, which picks the parameter type from the value's runtime type.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.TRSystem
{
	/// <summary>An employee's training record (TR_EmpTrainNote), made for each participant of an approved training activity.</summary>
	public class EmpTrainNote
	{
		public Guid ID { get; set; }
		public Guid EmployeeID { get; set; }
		public Guid ActivityID { get; set; }
		public Guid ClassID { get; set; }
		public DateTime CreateDate { get; set; }
		public int HasAttended { get; set; }
		/// <summary>
		/// StartDate, EndDate, ClassType, TrainType and ClassHours take cell values as read, DBNull
		/// included; Value turns each into a typed parameter.
		/// </summary>
		public object StartDate { get; set; }
		public object EndDate { get; set; }
		public int NoteStatus { get; set; }
		public object ClassType { get; set; }
		public object TrainType { get; set; }
		public object ClassHours { get; set; }
		public int IsPass { get; set; }
		public string TrainPlace { get; set; }
		public int HasCertificate { get; set; }
		public int HasContract { get; set; }
		public Guid ChannelID { get; set; }
		public Guid TeacherID { get; set; }

		/// <summary>Inserts the record as a new row.</summary>
		public void Save()
		{
			// Each ? is bound by position, so the parameters must stay in the same order as the
			// column list.
			DbUtils.RunCommand(@"INSERT INTO TR_EmpTrainNote (ID, EmployeeID, ActivityID, ClassID, CreateDate, HasAttended,
				StartDate, EndDate, NoteStatus, ClassType, TrainType, ClassHours, IsPass, TrainPlace, HasCertificate,
				HasContract, ChannelID, TeacherID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ID", ID),
				DbUtils.MakeGuidInParam("EmployeeID", EmployeeID),
				DbUtils.MakeGuidInParam("ActivityID", ActivityID),
				DbUtils.MakeGuidInParam("ClassID", ClassID),
				DbUtils.MakeDateTimeInParam("CreateDate", CreateDate),
				DbUtils.MakeInt32InParam("HasAttended", HasAttended),
				Value("StartDate", StartDate),
				Value("EndDate", EndDate),
				DbUtils.MakeInt32InParam("NoteStatus", NoteStatus),
				Value("ClassType", ClassType),
				Value("TrainType", TrainType),
				Value("ClassHours", ClassHours),
				DbUtils.MakeInt32InParam("IsPass", IsPass),
				DbUtils.MakeNVarCharInParam("TrainPlace", TrainPlace, 50),
				DbUtils.MakeInt32InParam("HasCertificate", HasCertificate),
				DbUtils.MakeInt32InParam("HasContract", HasContract),
				Value("ChannelID", DbUtils.GetNullValue(ChannelID)),
				Value("TeacherID", DbUtils.GetNullValue(TeacherID)));
		}

		/// <summary>A parameter for a value read from a row: a date, a number, a Guid, or NULL.</summary>
		private static IDbDataParameter Value(string name, object value)
		{
			// The type tests run in order, so a DateTime, int or Guid keeps its own type; a
			// PlanHours cell read as decimal 2.5 falls through to the last line and is sent as
			// decimal 2.5.
			if (value is DateTime) return DbUtils.MakeDateTimeInParam(name, (DateTime)value);
			if (value is int) return DbUtils.MakeInt32InParam(name, (int)value);
			if (value is Guid) return DbUtils.MakeGuidInParam(name, (Guid)value);
			// A null or DBNull value becomes a decimal parameter made without a value, whatever
			// the column's type.
			if (value == null || value == DBNull.Value) return DbUtils.MakeDecimalInParam(name);
			return DbUtils.MakeDecimalInParam(name, Convert.ToDecimal(value));
		}
	}
}
