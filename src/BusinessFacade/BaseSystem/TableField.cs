using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
	/// <summary>
	/// A field of a dictionary table (a row of HRMS_Fields): its name in the current culture, its
	/// column name and its SQL Server type.
	/// </summary>
	public class TableField
	{
		private readonly Guid m_id;
		private readonly string m_name;
		private readonly string m_sysName;
		private readonly SqlDbType m_dataType;

		public TableField(DataRow row)
		{
			DbUtils.GetValue(row, "ID", out m_id);
			DbUtils.GetValue(row, "sys_field_name_", out m_sysName);
			string culture = HRResource.GetCultureInfo().Name;
			DbUtils.GetValue(row, culture == "zh-CHS" ? "Name" : (culture == "zh-CHT" ? "Name_CHT" : "Name_EN"), out m_name);
			m_dataType = ToSqlDbType(DbUtils.GetStringValue(row["DataType"]));
		}

		public Guid ID
		{
			get { return m_id; }
		}

		/// <summary>The field's name in the current culture (Name, Name_CHT or Name_EN).</summary>
		public string Name
		{
			get { return m_name; }
		}

		/// <summary>The column's name in the table.</summary>
		public string SysName
		{
			get { return m_sysName; }
		}

		public SqlDbType DataType
		{
			get { return m_dataType; }
		}

		/// <summary>The .NET type that holds the field's values.</summary>
		internal Type ValueType
		{
			get
			{
				switch (m_dataType)
				{
					case SqlDbType.UniqueIdentifier: return typeof(Guid);
					case SqlDbType.DateTime:
					case SqlDbType.SmallDateTime:
					case SqlDbType.Date: return typeof(DateTime);
					case SqlDbType.Int: return typeof(int);
					case SqlDbType.SmallInt: return typeof(short);
					case SqlDbType.TinyInt: return typeof(byte);
					case SqlDbType.BigInt: return typeof(long);
					case SqlDbType.Decimal:
					case SqlDbType.Money: return typeof(decimal);
					case SqlDbType.Float: return typeof(double);
					case SqlDbType.Real: return typeof(float);
					case SqlDbType.Bit: return typeof(bool);
					default: return typeof(string);
				}
			}
		}

		/// <summary>
		/// The dictionary names SQL Server types (uniqueidentifier, nvarchar, datetime, ...); DictTable
		/// also writes "bool" for a yes/no field.
		/// </summary>
		private static SqlDbType ToSqlDbType(string typeName)
		{
			if (string.Equals(typeName, "bool", StringComparison.OrdinalIgnoreCase))
				return SqlDbType.Bit;
			SqlDbType type;
			if (Enum.TryParse(typeName, true, out type))
				return type;
			return SqlDbType.NVarChar;
		}
	}
}
