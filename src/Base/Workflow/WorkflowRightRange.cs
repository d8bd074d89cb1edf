/*
 * Maps one workflow right range record (process, owner, owner type and range) between
 * WorkflowRightRangeDB and a typed object, and adds static helpers that query or rewrite the
 * ranges of a process. An instance tracks whether it came from the database. _isNullInstance
 * chooses between insert and update on save, and _valueCache keeps the loaded row so that updates
 * write into it. GetProcessRange resolves range codes by falling back from employee to position,
 * job and organization unit. SetProcessRange reduces a set of unit ids to their top-level codes
 * before storing them.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class WorkflowRightRange
	{
		/// <summary>
		/// True only for objects made with the parameterless constructor and not yet inserted; Save
		/// and SaveWithTrans insert while it holds and update afterwards.
		/// </summary>
		private bool _isNullInstance;

		/// <summary>
		/// Row loaded from or inserted into the table; DoUpdate copies the fields into it and saves
		/// its whole table.
		/// </summary>
		private DataRow _valueCache;

		private Guid _id;

		private Guid _processID;
		private Guid _ownerID;
		private int _ownerType;
		private Guid _range;
		public WorkflowRightRange()
		{
			this._isNullInstance = true;
		}
		public WorkflowRightRange(Guid ID)
		{
			this._isNullInstance = false;
			this.Initialize(ID);
		}
		public WorkflowRightRange(DataRow row)
		{
			this._isNullInstance = false;
			this._valueCache = row;
			this.Initialize(this._valueCache);
		}
		public Guid ID
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}
		public Guid ProcessID
		{
			get
			{
				return this._processID;
			}
			set
			{
				this._processID = value;
			}
		}
		public Guid OwnerID
		{
			get
			{
				return this._ownerID;
			}
			set
			{
				this._ownerID = value;
			}
		}
		public int OwnerType
		{
			get
			{
				return this._ownerType;
			}
			set
			{
				this._ownerType = value;
			}
		}
		public Guid Range
		{
			get
			{
				return this._range;
			}
			set
			{
				this._range = value;
			}
		}
		private void Initialize(Guid ID)
		{
			DataTable entityData = WorkflowRightRangeDB.Instance.GetEntityData(ID.ToString());
			if (entityData.Rows.Count == 0)
			{
				// An unknown ID raises ArgumentNullException rather than yielding an empty object.
				throw new ArgumentNullException();
			}
			this._valueCache = entityData.Rows[0];
			this.Initialize(this._valueCache);
		}
		private void Initialize(DataRow row)
		{
			this._id = DbUtils.GetGuidValue(row["FID"]);
			this._processID = DbUtils.GetGuidValue(row["FProcessID"]);
			this._ownerID = DbUtils.GetGuidValue(row["FOwnerID"]);
			this._ownerType = DbUtils.GetInt32Value(row["FOwnerType"]);
			this._range = DbUtils.GetGuidValue(row["FRange"]);
		}
		public void Save()
		{
			if (this._isNullInstance)
			{
				this.DoInsert();
				return;
			}
			this.DoUpdate();
		}
		public void SaveWithTrans()
		{
			RunInTransaction runInTransaction = new RunInTransaction();
			RunInTransactionDelegate handler;
			if (this._isNullInstance)
			{
				handler = new RunInTransactionDelegate(this.DoInsert);
			}
			else
			{
				handler = new RunInTransactionDelegate(this.DoUpdate);
			}
			runInTransaction.Run(handler);
			runInTransaction.Dispose();
		}
		public void Delete()
		{
			RunInTransaction runInTransaction = new RunInTransaction();
			RunInTransactionDelegate handler = new RunInTransactionDelegate(this.DoDelete);
			runInTransaction.Run(handler);
		}
		private void DoInsert()
		{
			DataTable emptyTable = WorkflowRightRangeDB.Instance.EmptyTable;
			DataRow row = emptyTable.NewRow();
			this.CopyTo(row);
			emptyTable.Rows.Add(row);
			WorkflowRightRangeDB.Instance.Save(emptyTable);
			// After the insert the object reads FID back from the row, keeps the row for later
			// updates and switches to update mode, so a second Save updates instead of inserting
			// again.
			this._id = DbUtils.GetGuidValue(row["FID"]);
			this._valueCache = row;
			this._isNullInstance = false;
		}
		private void DoUpdate()
		{
			this.CopyTo(this._valueCache);
			WorkflowRightRangeDB.Instance.Save(this._valueCache.Table);
		}
		private void DoDelete()
		{
			WorkflowRightRangeDB.Instance.Delete(this._id.ToString());
		}
		private void CopyTo(DataRow row)
		{
			if (row == null)
			{
				throw new ArgumentNullException();
			}
			row["FID"] = DbUtils.GetNullValue(this._id);
			row["FProcessID"] = DbUtils.GetNullValue(this._processID);
			row["FOwnerID"] = DbUtils.GetNullValue(this._ownerID);
			row["FOwnerType"] = DbUtils.GetNullValue(this._ownerType);
			row["FRange"] = DbUtils.GetNullValue(this._range);
		}
		public static string GetProcessRange(Guid empID, Guid positionID, Guid processID)
		{
			// Lookup order is employee (owner type 13), then position (14), then the position's
			// job (16) when it has one, then the position's org unit (15). The search falls back
			// only on a null table; a non-null empty table stops it and yields an empty string.
			DataTable dataTable = WorkflowRightRange.GetDetailProcessRangeCode(empID, processID, 13);
			if (dataTable == null)
			{
				dataTable = WorkflowRightRange.GetDetailProcessRangeCode(positionID, processID, 14);
				Position position = Position.GetPosition(positionID);
				if (dataTable == null)
				{
					Guid paraID = Guid.Empty;
					if (position.Job != null)
					{
						paraID = position.Job.ID;
						dataTable = WorkflowRightRange.GetDetailProcessRangeCode(paraID, processID, 16);
					}
					if (dataTable == null)
					{
						paraID = position.OrgUnitID;
						dataTable = WorkflowRightRange.GetDetailProcessRangeCode(paraID, processID, 15);
					}
				}
			}
			// Joins the CODE column with commas, e.g. rows '01' and '0102' give '01,0102'.
			string codes = "";
			if (dataTable != null)
			{
				foreach (DataRow dataRow in dataTable.Rows)
				{
					if (codes != "")
					{
						codes += ",";
					}
					codes += dataRow["CODE"].ToString();
				}
			}
			return codes;
		}
		public static DataTable GetDetailProcessRangeCode(Guid paraID, Guid processID, int ownerType)
		{
			return WorkflowRightRangeDB.Instance.GetDetailProcessRangeCode(paraID, processID, ownerType);
		}
		public static void DeleteProcessRange(Guid processID)
		{
			WorkflowRightRangeDB.Instance.DeleteProcessRange(processID);
		}
		public static void DeleteProcessRange(Guid processID, Guid ownerID, int ownerType)
		{
			WorkflowRightRangeDB.Instance.DeleteProcessRange(processID, ownerID, ownerType);
		}
		public static void DeleteProcessRange(string filter)
		{
			WorkflowRightRangeDB.Instance.DeleteProcessRange(filter);
		}
		public static void UpdateProcessID(Guid serviceID, Guid ownerID, Guid newProcessID)
		{
			WorkflowRightRangeDB.Instance.UpdateProcessID(serviceID, ownerID, newProcessID);
		}
		public static void SetProcessRange(Guid processID, Guid ownerID, int ownerType, string[] units)
		{
			// An empty array returns before the database is touched, leaving existing ranges
			// unchanged.
			if (units.Length <= 0)
			{
				return;
			}
			string sql = "";
			string quotedUnitIds = "";
			for (int i = 0; i < units.Length; i++)
			{
				// Single quotes are doubled so each id can sit inside a quoted SQL literal.
				string unit = units[i] == null ? null : units[i].Replace("'", "''");
				if (i == 0)
				{
					quotedUnitIds = "'" + unit + "'";
				}
				else
				{
					quotedUnitIds = quotedUnitIds + ",'" + unit + "'";
				}
			}
			System.Collections.ArrayList unitCodes = new System.Collections.ArrayList();
			// A single empty id yields "''" and skips the query, leaving no codes.
			if (quotedUnitIds != "''")
			{
				sql = "Select ID,Code From ORG_Unit Where StatusID = 1 And ID In (" + quotedUnitIds + ")";
				DataTable dataTable;
				DbUtils.RunSelectCommand(sql, out dataTable);
				foreach (DataRow dataRow in dataTable.Rows)
				{
					unitCodes.Add(dataRow["Code"].ToString());
				}
			}
			// Removes every code that starts with a different code in the list, keeping only
			// top-level units: '01', '0102', '02' becomes '01', '02'. Equal codes are kept. When
			// an element before i is removed, i is decremented so it still points at the same
			// code, and j is decremented to recheck the element that shifted into its slot.
			for (int i = 0; i < unitCodes.Count; i++)
			{
				for (int j = 0; j < unitCodes.Count; j++)
				{
					if (unitCodes[j].ToString().IndexOf(unitCodes[i].ToString(), 0) == 0 && unitCodes[j].ToString() != unitCodes[i].ToString())
					{
						unitCodes.Remove(unitCodes[j]);
						if (j <= i)
						{
							i--;
						}
						j--;
					}
				}
			}
			// With no codes left, the bare text null is passed instead of a quoted list.
			string quotedCodes = "null";
			for (int i = 0; i < unitCodes.Count; i++)
			{
				string code = unitCodes[i].ToString().Replace("'", "''");
				if (i == 0)
				{
					quotedCodes = "'" + code + "'";
				}
				else
				{
					quotedCodes = quotedCodes + ",'" + code + "'";
				}
			}
			WorkflowRightRangeDB.Instance.SetProcessRange(processID, ownerID, ownerType, quotedCodes);
		}
		public static DataTable GetRangeByProcessAndOwner(Guid processID, Guid ownerID)
		{
			return WorkflowRightRangeDB.Instance.GetRangeByProcessAndOwner(processID, ownerID);
		}
		public static DataTable GetRangesOfAll(Guid processID, Guid ownerID)
		{
			return WorkflowRightRangeDB.Instance.GetRangesOfAll(processID, ownerID);
		}
	}
}
