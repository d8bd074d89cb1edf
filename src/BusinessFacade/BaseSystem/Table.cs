using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
	/// <summary>
	/// A table of the data dictionary (a row of HRMS_Tables with its HRMS_Fields): the name of the
	/// real table, its fields and its primary key, and the writing of rows into it.
	/// </summary>
	public class Table
	{
		private readonly Guid m_id;
		private string m_sysName;
		private Guid m_primaryKeyId;
		private TableFieldCollection m_fields;

		/// <summary>Reads the table's dictionary row; an id the dictionary lacks gives a table without name or fields.</summary>
		public Table(Guid tableId)
		{
			m_id = tableId;
			DataTable dt;
			DbUtils.RunSelectCommand("SELECT sys_table_name, PrimaryKeyID FROM HRMS_Tables WHERE ID = ?", out dt,
				DbUtils.MakeGuidInParam("ID", tableId));
			if (dt.Rows.Count > 0)
			{
				DbUtils.GetValue(dt.Rows[0], "sys_table_name", out m_sysName);
				DbUtils.GetValue(dt.Rows[0], "PrimaryKeyID", out m_primaryKeyId);
			}
		}

		/// <summary>The dictionary table whose real table has this name, or null.</summary>
		public static Table GetTableBySysName(string sysName)
		{
			object id = DbUtils.RunScalarCommand("SELECT ID FROM HRMS_Tables WHERE sys_table_name = ?",
				DbUtils.MakeNVarCharInParam("sys_table_name", sysName, 50));
			if (id == null || id == DBNull.Value)
				return null;
			return new Table(DbUtils.GetGuidValue(id));
		}

		public Guid ID
		{
			get { return m_id; }
		}

		/// <summary>The name of the real table.</summary>
		public string SysName
		{
			get { return m_sysName; }
		}

		public TableFieldCollection Fields
		{
			get
			{
				if (m_fields == null)
				{
					DataTable dt;
					DbUtils.RunSelectCommand("SELECT * FROM HRMS_Fields WHERE TableID = ?", out dt,
						DbUtils.MakeGuidInParam("TableID", m_id));
					m_fields = new TableFieldCollection();
					foreach (DataRow row in dt.Rows)
						m_fields.Add(new TableField(row));
				}
				return m_fields;
			}
		}

		/// <summary>The field HRMS_Tables.PrimaryKeyID names, or null.</summary>
		public TableField PrimaryKey
		{
			get
			{
				foreach (TableField field in Fields)
				{
					if (field.ID == m_primaryKeyId)
						return field;
				}
				return null;
			}
		}

		/// <summary>
		/// An empty DataTable named after the real table, with one column per field (named by its
		/// column name and typed by its SQL type), to be filled and handed to Update.
		/// </summary>
		public DataTable SchemaData
		{
			get
			{
				DataTable dt = new DataTable(m_sysName);
				foreach (TableField field in Fields)
					dt.Columns.Add(field.SysName, field.ValueType);
				return dt;
			}
		}

		/// <summary>Inserts the DataTable's added rows into the real table.</summary>
		public void Update(DataTable dataTable)
		{
			foreach (DataRow row in dataTable.Rows)
			{
				if (row.RowState == DataRowState.Added)
					DbUtils.InsertRow(m_sysName, row);
			}
			dataTable.AcceptChanges();
		}
	}
}
