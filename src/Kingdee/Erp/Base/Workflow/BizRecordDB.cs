using System;
using System.Data;
using System.Text;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.Erp.Base.Workflow
{
	/// <summary>
	/// The table of one kind of HR business record (a wf_biz_* table keyed by ID), as the record
	/// classes (Dimission, Fire, Retire, ReEngage, ...) load and save it: a row by ID, an empty table
	/// to add rows to, Save of the rows added, changed or deleted in a table, Delete by ID, and Exist.
	/// Field names come from the code, values go in as parameters.
	/// </summary>
	public abstract class BizRecordDB
	{
		private readonly string _tableName;

		protected BizRecordDB(string tableName)
		{
			_tableName = tableName;
		}

		/// <summary>The record with this ID (no rows for an unknown one).</summary>
		public DataTable GetEntityData(string id)
		{
			DataTable table;
			DbUtils.RunSelectCommand("SELECT * FROM " + _tableName + " WHERE ID = ?", out table, DbUtils.MakeGuidInParam("", new Guid(id)));
			return table;
		}

		/// <summary>A table with the record table's columns and no rows.</summary>
		public DataTable EmptyTable
		{
			get
			{
				DataTable table;
				DbUtils.RunSelectCommand("SELECT * FROM " + _tableName + " WHERE 1 = 0", out table);
				return table;
			}
		}

		public bool Exist(string fieldName, string fieldValue)
		{
			return Exist(new string[] { fieldName }, new string[] { fieldValue });
		}

		/// <summary>Whether a record has all the given values in the given fields.</summary>
		public bool Exist(string[] fieldNames, string[] fieldValues)
		{
			StringBuilder where = new StringBuilder();
			IDbDataParameter[] parameters = new IDbDataParameter[fieldNames.Length];
			for (int i = 0; i < fieldNames.Length; i++)
			{
				where.Append(i == 0 ? " WHERE " : " AND ").Append(fieldNames[i]).Append(" = ?");
				parameters[i] = DbUtils.MakeNVarCharInParam("", fieldValues[i], 4000);
			}
			return DbUtils.RunScalarCommand("SELECT 1 FROM " + _tableName + where, parameters) != null;
		}

		/// <summary>Inserts the added rows, updates the changed ones by ID and deletes the deleted ones.</summary>
		public void Save(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState == DataRowState.Added)
				{
					Insert(row);
				}
				else if (row.RowState == DataRowState.Modified)
				{
					Update(row);
				}
				else if (row.RowState == DataRowState.Deleted)
				{
					Delete(row["ID", DataRowVersion.Original].ToString());
				}
			}
			table.AcceptChanges();
		}

		public void Delete(string id)
		{
			DbUtils.RunCommand("DELETE FROM " + _tableName + " WHERE ID = ?", DbUtils.MakeGuidInParam("", new Guid(id)));
		}

		private void Insert(DataRow row)
		{
			DbUtils.InsertRow(_tableName, row);
		}

		private void Update(DataRow row)
		{
			DataColumnCollection columns = row.Table.Columns;
			StringBuilder sets = new StringBuilder();
			IDbDataParameter[] parameters = new IDbDataParameter[columns.Count];
			int n = 0;
			for (int i = 0; i < columns.Count; i++)
			{
				if (string.Equals(columns[i].ColumnName, "ID", StringComparison.OrdinalIgnoreCase))
					continue;
				sets.Append(n == 0 ? "" : ", ").Append(columns[i].ColumnName).Append(" = ?");
				parameters[n++] = DbUtils.MakeInParam("", row[i]);
			}
			parameters[n] = DbUtils.MakeInParam("", row["ID", DataRowVersion.Original]);
			DbUtils.RunCommand("UPDATE " + _tableName + " SET " + sets + " WHERE ID = ?", parameters);
		}
	}
}
