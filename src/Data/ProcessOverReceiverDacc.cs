using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Data
{
	/// <summary>
	/// Rows of Wf_ProcessOverReceivers: who receives the message that a process is over
	/// (ReceiverType 0 node, 1 position, 2 employee; Condition holds the Conditions member name).
	/// </summary>
	public class ProcessOverReceiverDacc
	{
		public Guid CreateRecordX(Guid processID, Guid receiverID, int type, string condition)
		{
			return CreateRecordX(processID, receiverID, type, condition, 0);
		}

		public Guid CreateRecordX(Guid processID, Guid receiverID, int type, string condition, int isCanViewBill)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand(@"INSERT INTO Wf_ProcessOverReceivers
				(ID, ProcessID, ReceiverID, ReceiverType, Condition, FIsCanViewBill)
				VALUES (?, ?, ?, ?, ?, ?)",
				DbUtils.MakeGuidInParam("ID", id),
				DbUtils.MakeGuidInParam("ProcessID", processID),
				DbUtils.MakeGuidInParam("ReceiverID", receiverID),
				DbUtils.MakeInt32InParam("ReceiverType", type),
				DbUtils.MakeNVarCharInParam("Condition", condition, 50),
				DbUtils.MakeInt32InParam("FIsCanViewBill", isCanViewBill));
			return id;
		}

		public static bool RecordIsExistX(Guid processID, Guid receiverID)
		{
			object count = DbUtils.RunScalarCommand("SELECT count(*) FROM Wf_ProcessOverReceivers WHERE ProcessID = ? AND ReceiverID = ?",
				DbUtils.MakeGuidInParam("ProcessID", processID),
				DbUtils.MakeGuidInParam("ReceiverID", receiverID));
			return DbUtils.GetInt32Value(count) > 0;
		}

		public static void DeleteRecord(Guid guid)
		{
			DbUtils.RunCommand("DELETE FROM Wf_ProcessOverReceivers WHERE ID = ?", DbUtils.MakeGuidInParam("ID", guid));
		}

		/// <summary>Deletes every receiver of the process.</summary>
		public static void DeleteRecordOfProcess(Guid guid)
		{
			DbUtils.RunCommand("DELETE FROM Wf_ProcessOverReceivers WHERE ProcessID = ?", DbUtils.MakeGuidInParam("ProcessID", guid));
		}

		/// <summary>Deletes the receivers whose ids (Guids or their text) the list holds.</summary>
		public static void DeleteAllRecord(ArrayList guids)
		{
			new Kingdee.ERP.HRMS.Common.RunInTransaction().Run(delegate()
			{
				foreach (object guid in guids)
				{
					DeleteRecord(DbUtils.GetGuidValue(guid));
				}
			});
		}
	}
}
