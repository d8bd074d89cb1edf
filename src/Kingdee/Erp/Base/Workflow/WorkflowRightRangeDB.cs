using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// Rows of HR_WF_ProcessRange: the units (FRange = ORG_Unit.ID) that the owner FOwnerID of
	/// type FOwnerType (13 employee, 14 position, 15 unit, 16 job) may act on in process FProcessID.
	/// </summary>
	public class WorkflowRightRangeDB
	{
		private static WorkflowRightRangeDB _instance;

		public static WorkflowRightRangeDB Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new WorkflowRightRangeDB();
				}
				return _instance;
			}
		}

		private const string Columns = "FID, FProcessID, FOwnerID, FOwnerType, FRange";

		/// <summary>The row of that FID (an empty table when there is none).</summary>
		public DataTable GetEntityData(string id)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT " + Columns + " FROM HR_WF_ProcessRange WHERE FID = ?", out table,
				DbUtils.MakeGuidInParam("FID", new Guid(id)));
			return table;
		}

		/// <summary>An empty table of the range columns, for new rows.</summary>
		public DataTable EmptyTable
		{
			get
			{
				DataTable table;
				DbUtils.RunSelectCommand("SELECT " + Columns + " FROM HR_WF_ProcessRange WHERE 1 = 0", out table);
				return table;
			}
		}

		/// <summary>Inserts the table's added rows (a new FID where it is empty) and updates its changed rows.</summary>
		public void Save(DataTable emptyTable)
		{
			foreach (DataRow row in emptyTable.Rows)
			{
				if (row.RowState == DataRowState.Added)
				{
					Guid id = DbUtils.GetGuidValue(row["FID"]);
					if (id == Guid.Empty)
					{
						id = Guid.NewGuid();
						row["FID"] = id;
					}
					DbUtils.RunCommand("INSERT INTO HR_WF_ProcessRange (FProcessID, FOwnerID, FOwnerType, FRange, FID) VALUES (?, ?, ?, ?, ?)", Values(row, id));
				}
				else if (row.RowState == DataRowState.Modified)
				{
					DbUtils.RunCommand("UPDATE HR_WF_ProcessRange SET FProcessID = ?, FOwnerID = ?, FOwnerType = ?, FRange = ? WHERE FID = ?",
						Values(row, DbUtils.GetGuidValue(row["FID"])));
				}
			}
			emptyTable.AcceptChanges();
		}

		public void Delete(string id)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_ProcessRange WHERE FID = ?", DbUtils.MakeGuidInParam("FID", new Guid(id)));
		}

		/// <summary>The codes (column CODE) of the units of this owner in this process, or null when it has none.</summary>
		public DataTable GetDetailProcessRangeCode(Guid paraID, Guid processID, int ownerType)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT u.Code AS CODE
				FROM HR_WF_ProcessRange r INNER JOIN ORG_Unit u ON u.ID = r.FRange
				WHERE r.FOwnerID = ? AND r.FProcessID = ? AND r.FOwnerType = ?
				ORDER BY u.Code", out table,
				DbUtils.MakeGuidInParam("FOwnerID", paraID),
				DbUtils.MakeGuidInParam("FProcessID", processID),
				DbUtils.MakeInt32InParam("FOwnerType", ownerType));
			return table.Rows.Count == 0 ? null : table;
		}

		public void DeleteProcessRange(Guid processID)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_ProcessRange WHERE FProcessID = ?", DbUtils.MakeGuidInParam("FProcessID", processID));
		}

		public void DeleteProcessRange(Guid processID, Guid ownerID, int ownerType)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_ProcessRange WHERE FProcessID = ? AND FOwnerID = ? AND FOwnerType = ?",
				DbUtils.MakeGuidInParam("FProcessID", processID),
				DbUtils.MakeGuidInParam("FOwnerID", ownerID),
				DbUtils.MakeInt32InParam("FOwnerType", ownerType));
		}

		/// <summary>Deletes the rows a condition on the range columns selects (the text after WHERE).</summary>
		public void DeleteProcessRange(string filter)
		{
			DbUtils.RunCommand("DELETE FROM HR_WF_ProcessRange WHERE " + filter);
		}

		/// <summary>Moves the owner's ranges in the process it has for the service (HRMS_ServiceProcesses) to newProcessID.</summary>
		public void UpdateProcessID(Guid serviceID, Guid ownerID, Guid newProcessID)
		{
			DbUtils.RunCommand(@"UPDATE HR_WF_ProcessRange SET FProcessID = ?
				WHERE FOwnerID = ? AND FProcessID IN (SELECT ProcessID FROM HRMS_ServiceProcesses WHERE ServiceID = ? AND OwnerID = ?)",
				DbUtils.MakeGuidInParam("FProcessID", newProcessID),
				DbUtils.MakeGuidInParam("FOwnerID", ownerID),
				DbUtils.MakeGuidInParam("ServiceID", serviceID),
				DbUtils.MakeGuidInParam("OwnerID", ownerID));
		}

		/// <summary>
		/// Replaces the owner's ranges in the process by the units whose codes quotedUnitCodes lists, written
		/// as SQL string literals ('01','0102') or null for none.
		/// </summary>
		public void SetProcessRange(Guid processID, Guid ownerID, int ownerType, string quotedUnitCodes)
		{
			List<string> codes = new List<string>();
			if (quotedUnitCodes != null && quotedUnitCodes.Trim() != "null")
			{
				foreach (string literal in quotedUnitCodes.Split(','))
				{
					string code = literal.Trim();
					codes.Add(code.Substring(1, code.Length - 2).Replace("''", "'"));
				}
			}
			new Kingdee.ERP.HRMS.Common.RunInTransaction().Run(delegate()
			{
				DeleteProcessRange(processID, ownerID, ownerType);
				foreach (string code in codes)
				{
					DbUtils.RunCommand(@"INSERT INTO HR_WF_ProcessRange (FID, FProcessID, FOwnerID, FOwnerType, FRange)
						SELECT ?, ?, ?, ?, ID FROM ORG_Unit WHERE Code = ? AND StatusID = 1",
						DbUtils.MakeGuidInParam("FID", Guid.NewGuid()),
						DbUtils.MakeGuidInParam("FProcessID", processID),
						DbUtils.MakeGuidInParam("FOwnerID", ownerID),
						DbUtils.MakeInt32InParam("FOwnerType", ownerType),
						DbUtils.MakeNVarCharInParam("Code", code, 255));
				}
			});
		}

		/// <summary>The owner's range rows in the process, with each unit's Code and FullName.</summary>
		public DataTable GetRangeByProcessAndOwner(Guid processID, Guid ownerID)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT r.FID, r.FProcessID, r.FOwnerID, r.FOwnerType, r.FRange, u.Code, u.FullName
				FROM HR_WF_ProcessRange r LEFT JOIN ORG_Unit u ON u.ID = r.FRange
				WHERE r.FProcessID = ? AND r.FOwnerID = ?
				ORDER BY u.Code", out table,
				DbUtils.MakeGuidInParam("FProcessID", processID),
				DbUtils.MakeGuidInParam("FOwnerID", ownerID));
			return table;
		}

		/// <summary>The ranges that the other owners of the process hold (every owner but ownerID), with unit Code and FullName.</summary>
		public DataTable GetRangesOfAll(Guid processID, Guid ownerID)
		{
			DataTable table;
			DbUtils.RunSelectCommand(@"SELECT r.FID, r.FProcessID, r.FOwnerID, r.FOwnerType, r.FRange, u.Code, u.FullName
				FROM HR_WF_ProcessRange r LEFT JOIN ORG_Unit u ON u.ID = r.FRange
				WHERE r.FProcessID = ? AND r.FOwnerID <> ?
				ORDER BY u.Code", out table,
				DbUtils.MakeGuidInParam("FProcessID", processID),
				DbUtils.MakeGuidInParam("FOwnerID", ownerID));
			return table;
		}

		private static IDbDataParameter[] Values(DataRow row, Guid id)
		{
			return new IDbDataParameter[]
			{
				DbUtils.MakeGuidInParam("FProcessID", DbUtils.GetGuidValue(row["FProcessID"])),
				DbUtils.MakeGuidInParam("FOwnerID", DbUtils.GetGuidValue(row["FOwnerID"])),
				DbUtils.MakeInt32InParam("FOwnerType", DbUtils.GetInt32Value(row["FOwnerType"])),
				DbUtils.MakeGuidInParam("FRange", DbUtils.GetGuidValue(row["FRange"])),
				DbUtils.MakeGuidInParam("FID", id)
			};
		}
	}
}
