/*
 * Maps the fields of a workflow process form onto the fields of a data-dictionary table and turns
 * submitted form values into a typed DataRow. Depending on the constructor, the object loads the
 * process's key-data list, takes the table's fields, or both. The LookFor overloads pair items by
 * name, picking the simplified Chinese, traditional Chinese or English name from the current
 * culture. PutData(formData) walks the key data, finds each matching field, converts each string
 * through the protected PutData according to the field's SqlDbType, and then sets the primary key.
 * LookFor(ProcessFormKeyData-list search) and PutData(IProcessData) iterate m_processKeyDatas,
 * which only the two process-based constructors fill.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 流程与数据字典表映射处理
	/// </summary>
	public class ProcessDictionaryMapping
	{
		private Service m_service;
		/// <summary>
		/// 所关联的流程
		/// </summary>
		private Process m_process;
		/// <summary>
		/// 所映射到的数据字典表
		/// </summary>
		private Table m_table;

		/// <summary>
		/// 流程表单关联数据集合，集合内每一个元素都是ProcessFormKeyData
		/// </summary>
		private ArrayList m_processKeyDatas;

		/// <summary>
		/// 数据字典字段集合，集合内每一个元素都是TableField
		/// </summary>
		private TableFieldCollection m_fields;

		/// <summary>
		/// ProcessDictionaryMapping构造函数
		/// </summary>
		/// <param name="process">流程基础数据</param>
		/// <param name="table">对应的数据字典数据</param>
		public ProcessDictionaryMapping(Process process, Table table)
		{
			// Only this constructor sets m_process; with any other constructor the Process
			// property returns null.
			m_process = process;
			m_processKeyDatas = ProcessFormKeyData.List(process);
			m_table = table;
			m_fields = table.Fields;

		}
		/// <summary>
		/// ProcessDictionaryMapping构造函数
		/// </summary>
		/// <param name="processId">流程标示</param>
		/// <param name="table">对应的数据字典数据</param>
		public ProcessDictionaryMapping(string processId, Table table)
		{
			m_processKeyDatas = ProcessFormKeyData.List(processId);
			m_table = table;
			m_fields = table.Fields;
		}

		public ProcessDictionaryMapping(Service service)
		{
			m_service = service;
			m_table = service.Table;
			// This check makes a service without a dictionary table fail with a localized
			// ArgumentException before m_table.Fields is read.
			if (m_table == null)
			{
				throw new ArgumentException(HRResource.GetResource("该业务类型没有数据字典表！", "009004025499"));
			}
			m_fields = m_table.Fields;
		}

		public ProcessDictionaryMapping(Service service, Table table)
		{
			// Unlike the one-argument service constructor, this one does not check the table for
			// null.
			m_service = service;
			m_table = table;
			m_fields = m_table.Fields;
		}


		#region 属性

		/// <summary>
		/// 所关联的流程
		/// </summary>
		public Process Process
		{
			get { return m_process; }
		}

		/// <summary>
		/// 所映射到的数据字典表
		/// </summary>
		public Table Table
		{
			get { return m_table; }
		}

		#endregion 属性

		#region 结构

		/// <summary>
		/// 以数据字典字段为条件，在流程表单字段集合中查找
		/// </summary>
		/// <param name="field">数据字典字段</param>
		/// <returns></returns>
		public ProcessFormKeyData LookFor(TableField field)
		{
			// 获取当前文化环境名称
			string name = HRResource.GetCultureInfo().Name.ToLower();
			// Only the lowercased culture names "zh-chs", "zh-cht" and "en" select a localized
			// name; other cultures such as "en-us" select none.
			string dataName;

			foreach (ProcessFormKeyData data in m_processKeyDatas)
			{
				// dataName is reset for each item so a name from the previous iteration is never
				// compared.
				dataName = "";
				// 根据文化环境获取相应字段名称
				if (name == "zh-chs")
				{
					dataName = data.Name;
				}
				else if (name == "zh-cht")
				{
					dataName = data.Name_CHT;
				}
				else if (name == "en")
				{
					dataName = data.Name_EN;
				}

				// The first key data whose localized name equals the field name wins, later
				// duplicates are ignored, and the result is null when nothing matches.
				if (dataName == field.Name)
				{
					return data;
				}
			}
			return null;
		}
        /// <summary>
        /// 以数据流程表单字段集合字段为条件，在数据字典字段集合中查找
        /// </summary>
        /// <param name="data">流程表单字段</param>
        /// <returns></returns>
        public TableField LookFor(ProcessFormKeyData data)
        {
            // 获取当前文化环境名称
            string name = HRResource.GetCultureInfo().Name.ToLower();
                // The localized name is chosen once, before the loop, because it depends only on
                // data and the culture.
                string dataName = "";
                // 根据文化环境获取相应字段名称
                if (name == "zh-chs")
                {
                    dataName = data.Name;
                }
                else if (name == "zh-cht")
                {
                    dataName = data.Name_CHT;
                }
                else if (name == "en")
                {
                    dataName = data.Name_EN;
                }
            foreach (TableField field in m_fields)
            {
                // The comparison is an exact, case-sensitive match against Name, not SysName.
                if (dataName == field.Name)
                {
                    return field;
                }
            }
            return null;
        }
        /// <summary>
        /// 以数据流程表单字段集合字段为条件，在数据字典字段集合中查找
        /// </summary>
        /// <param name="serviceVariant">流程表单字段</param>
        /// <returns></returns>
        public TableField LookFor(ProcessServiceVariant serviceVariant)
        {
            // 获取当前文化环境名称
            string name = HRResource.GetCultureInfo().Name.ToLower();
            // Starting from Name means cultures outside the three listed fall back to the
            // simplified name, unlike the other LookFor overloads.
            string dataName = serviceVariant.Name;
            // 根据文化环境获取相应字段名称
            if (name == "zh-chs")
            {
                dataName = serviceVariant.Name;
            }
            else if (name == "zh-cht")
            {
                dataName = serviceVariant.Name_CHT;
            }
            else if (name == "en")
            {
                dataName = serviceVariant.Name_EN;
            }
            foreach (TableField field in m_fields)
            {
                // For Position, Employee and OrganizationalUnit variants, a field named with an
                // added "ID" also matches; for example, variant "Manager" matches either "Manager"
                // or "ManagerID", whichever comes first in m_fields.
                if (serviceVariant.DataType == DataType.Position || serviceVariant.DataType == DataType.Employee || serviceVariant.DataType == DataType.OrganizationalUnit)
                {
                    if (dataName == field.Name)
                    {
                        return field;
                    }
                    else if (dataName + "ID" == field.Name)
                    {
                        return field;
                    }
                }
                else
                {
                    if (dataName == field.Name)
                    {
                        return field;
                    }
                }
            }
            return null;
        }
		/// <summary>
		/// 以字段名称为条件，在数据字典字段集合中查找
		/// </summary>
		/// <param name="fieldName">字段名称</param>
		/// <returns></returns>
		public TableField LookFor(string fieldName)
		{
			// Names are compared as given against Name, with no culture choice; the first match is
			// returned, or null if none.
			foreach (TableField field in m_fields)
			{
				if (fieldName == field.Name)
				{
					return field;
				}
			}
			return null;
		}



		/// <summary>
		/// 放入流程表单提交数据，返回表格数据集
		/// </summary>
		/// <param name="formData"></param>
		/// <returns>表格数据集</returns>
		public DataTable PutData(IProcessData formData)
		{
			// When the caller has no persisted key, a new random Guid becomes the row's primary
			// key.
			return PutData(formData, Guid.NewGuid());
		}

		/// <summary>
		/// 放入流程表单提交数据，返回表格数据集,此处主键ID需要从持久化层传进来。
		/// </summary>
		/// <param name="formData">表单数据</param>
		/// <param name="PID">主键ID</param>
		/// <returns>表格数据集</returns>
		public DataTable PutData(IProcessData formData, Guid PID)
		{
			DataTable table = Table.SchemaData;
			// The row must come from the schema table so its columns match the field SysNames that
			// the helper writes to.
			DataRow row = table.NewRow();
			TableField field;
			foreach (ProcessFormKeyData keyData in m_processKeyDatas)
			{
				field = LookFor(keyData);
				PutData(row, field, formData.GetString(keyData));

				// Reference-type items write two columns: the display text goes to the matched
				// field and the identifier goes to the field with the same name plus "ID", for
				// example "Manager" and "ManagerID".
				if (keyData.DataType == DataType.Position || keyData.DataType == DataType.Employee || keyData.DataType == DataType.OrganizationalUnit)
				{
					field = LookFor(field.Name + "ID");
					PutData(row, field, formData.GetStringID(keyData));
				}
			}
			// The key is written after all form fields, so it overrides any form value that mapped
			// to the primary-key column.
			row[Table.PrimaryKey.SysName] = PID;
			table.Rows.Add(row);
			return table;
		}
		#endregion 结构

		#region 服务

		/// <summary>
		/// Converts one form string into the column type given by field.DataType; null becomes
		/// DBNull so the column is stored empty.
		/// </summary>
		protected void PutData(DataRow row, TableField field, string value)
		{
			if (value == null)
			{
				row[field.SysName] = DBNull.Value;
				return;
			}

			if (field.DataType == SqlDbType.DateTime)
			{
				// DateTime.Parse and the Convert calls below use the current culture.
				row[field.SysName] = DateTime.Parse(value);
			}
			else if (field.DataType == SqlDbType.UniqueIdentifier)
			{
				row[field.SysName] = new Guid(value);
			}
			else if (field.DataType == SqlDbType.NVarChar || field.DataType == SqlDbType.NChar)
			{
				row[field.SysName] = value;
			}
			else if (field.DataType == SqlDbType.Bit)
			{
				// Convert.ToBoolean accepts "true"/"false" in any letter case, but not "1" or "0".
				row[field.SysName] = Convert.ToBoolean(value);
			}
			else if (field.DataType == SqlDbType.Decimal)
			{
				row[field.SysName] = Convert.ToDecimal(value);
			}
			else if (field.DataType == SqlDbType.Int)
			{
				row[field.SysName] = Convert.ToInt32(value);
			}
			else
			{
				// Any other SqlDbType, such as BigInt or Float, raises NotImplementedException.
				throw new NotImplementedException(HRResource.GetResource("数据类型不支持", "009004025500"));
			}
		}
		#endregion 服务
	}
}
