/*
 * Implements IProcessData by keeping a workflow form's entered values in a DataTable keyed by form
 * item id, plus a name/value set of temporary variables. It is built either from a bare form,
 * starting empty, or from a process instance, whose stored FormDataString is parsed by Load.
 * Lookups by key data find a form item whose KeyDataID matches and then its row, while setters add
 * or overwrite rows. CopyToXmlString writes the rows as ITEM elements and the temporary variables
 * under a TempVariant element, which Load reads back.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// ProcessFormData 的摘要说明。
	/// </summary>
	public class ProcessFormData : IProcessData
	{
		//定义一个对象用来存储流程数据
		private ProcessInstance m_processInstance;
		//定义一个对象用来存储流程表单
		private Kingdee.ERP.HRMS.Form.Form m_form;
		//定义一个对象用来存储流程表单数据
		private FormItemCollection m_items;
		//定义一个对象用来存储流程表单数据
		private DataTable m_table;
		//定义一个对象用来存储流程临时数据
		private NameValueCollection m_tempVariant;
		//构造方法
		public ProcessFormData(Kingdee.ERP.HRMS.Form.Form form)
		{
			if(form == null)
			{
				throw new ArgumentNullException();
			}

			m_form = form;
			m_items = m_form.AllItems;
			m_table = CreateDataTable("FormData");
		}
		//受保护用于构造流程表单数据
		protected internal ProcessFormData(ProcessInstance processInstance)
		{
			m_processInstance = processInstance;
			m_form = processInstance.Process.Form;
            if (m_form == null)
            {
                throw new ArgumentException(HRResource.GetResource("流程没有定义表单！","009004025503"));
            }
            m_items = m_form.AllItems;
			// A null data string starts an empty table, while a non-null one, even empty, goes
			// through Load, which also ends with an empty table for an empty string.
			if(processInstance.FormDataString != null)
			{
				Load(processInstance.FormDataString);
			}
			else
			{
				m_table = CreateDataTable("FormData");
			}
		}

		public ProcessInstance ProcessInstance
		{
			get
			{
				return m_processInstance;
			}
		}

		//获得字符类型的ID
		public string GetStringID(ProcessFormKeyData name)
		{
			//遍历表单项
			foreach(FormItem item in m_items)
			{
				//比较ID
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					return GetStringID(item);
				}
			}
			//返回空
			return null;
		}

		public Guid GetID(ProcessFormKeyData name)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					return GetID(item);
				}
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Returns the first key item matching the key data, or null when none does; no row needs
		/// to exist for it.
		/// </summary>
		public FormItem GetFormItem(ProcessFormKeyData name)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Skips matching items whose value is null or empty, so the first non-empty value wins;
		/// HasInputValue(ProcessFormKeyData) relies on the null returned when none is found.
		/// </summary>
		public string GetString(ProcessFormKeyData name)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					string value = GetString(item);
					if(value != null && value != string.Empty)
					{
						return value;
					}
				}
			}
			return null;
		}

		public Guid[] GetItems()
		{
			Guid[] items = new Guid[m_table.Rows.Count];
			int index = 0;
			foreach(DataRow item in m_table.Rows)
			{
				items[index++] = (Guid)item["ItemId"];
			}
			return items;
		}

		/// <summary>
		/// Writes to every key item matching the key data, not just the first, so two items sharing
		/// a KeyDataID both receive the value.
		/// </summary>
		public void SetValue(ProcessFormKeyData name, string value)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					SetValue(item, value);
				}
			}
		}

		public void SetValueID(ProcessFormKeyData name, string value)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == name.ID)
				{
					SetValueID(item, value);
				}
			}
		}

		public string CopyToXmlString()
		{
			if(m_table == null)
			{
				return null;
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(FormDataXmlFrame);

			foreach(DataRow dr in m_table.Rows)
			{
				CopyFormDataRow(doc, dr);
			}
			//修改新增临时表单数据保存
			CopyTempData(doc);
			return doc.InnerXml;
		}

		public void Load(string xmlString)
		{
			// Replaces any earlier table and its rows; temporary values set before are kept and
			// only overwritten by name.
			m_table = CreateDataTable("FormData");
		
			if(xmlString != null && xmlString != string.Empty)
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xmlString);

				if(doc.HasChildNodes)
				{
					// The absolute path picks only ITEM children of the FORMDATA root, so the Type
					// element written by the frame and the nested TempVariant items are not read
					// as rows.
					XmlNodeList list = doc.DocumentElement.SelectNodes("/FORMDATA/ITEM");
					DataRow dr;
					foreach(XmlElement element in list)
					{
						dr = m_table.NewRow();
						CopyToDataRow(dr, element);
						m_table.Rows.Add(dr);
					}

					//增加临时变量加载
					list = doc.DocumentElement.SelectNodes("/FORMDATA/TempVariant/ITEM");
					foreach(XmlElement element in list)
					{
						// Each TempVariant ITEM needs both name and value attributes; a missing
						// one makes the Attributes lookup null and the Value read throws.
						SetTempValue(element.Attributes["name"].Value,element.Attributes["value"].Value);
					}
				}
			}
		}

		//判断是否有输入值
		public bool HasInputValue(ProcessFormKeyData name)
		{
			if(GetString(name) == null)
			{
				return false;
			}
			return true;
		}
		//是否有输入值
		public bool HasInputValueID(ProcessFormKeyData name)
		{
			// Goes through GetID, so a stored id that is not Guid text throws here instead of
			// returning false.
			if(GetID(name) == Guid.Empty)
			{
				return false;
			}
			return true;
		}
		//是否有输入值
		public bool HasInputValueID(Guid id)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(id) ==true)
				{
					if(dr["ItemValueID"] != System.DBNull.Value)
					{
						return true;
					}
					return false;

				}	
			}
			return false;
		}
		//设置临时表单数据值
		public void SetTempValue(string name,string value)
		{
			if(m_tempVariant == null)
			{
				m_tempVariant = new NameValueCollection();
			}
			// Setting an existing name replaces its value rather than adding a second one.
			m_tempVariant[name] = value;
		}
		//获取临时表单数据值
		public string GetTempValue(string name)
		{
			if(m_tempVariant == null)
			{
				return null;
			}
			return m_tempVariant[name];
		}

        public Guid GetID(FormItem item)
		{
			object valueId = GetValueID(item);
			// An empty id string counts as no id; any other text must parse as a Guid or the
			// constructor throws FormatException.
			if(valueId == null || (string)valueId == string.Empty)
			{
				return Guid.Empty;
			}
			return new Guid((string)valueId);
		}

		public string GetStringID(FormItem item)
		{
			object valueID = GetValueID(item);
			if(valueID == null)
			{
				return null;
			}
			return valueID.ToString();
		}

		public string GetString(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					// The as cast turns a DBNull ItemValue, left by a row created through
					// SetValueID, into null.
					return dr["ItemValue"] as string;
				}	
			}
			return null;
		}

		public void SetValue(FormItem item, object value)
		{
			if(HasInputValue(item))
			{
				foreach(DataRow dr in m_table.Rows)
				{
					if(dr["ItemId"].Equals(item.Id) == true)
					{
						dr["ItemValue"] = value.ToString();
						break;
					}	
				}
			}
			else
			{
				DataRow newRow = m_table.NewRow();
				newRow["ItemId"] = item.Id;
				newRow["ItemName"] = item.Name;
				newRow["ItemValue"] = value.ToString();
				m_table.Rows.Add(newRow);
			}
		}

		public void SetValueID(FormItem item, object value)
		{
			// Checks row existence, not an existing id, so a row made by SetValue gains its
			// ItemValueID here instead of a second row being added.
			if(HasInputValue(item))
			{
				foreach(DataRow dr in m_table.Rows)
				{
					if(dr["ItemId"].Equals(item.Id) == true)
					{
						dr["ItemValueID"] = value.ToString();
						break;
					}	
				}
			}
			else
			{
				DataRow newRow = m_table.NewRow();
				newRow["ItemId"] = item.Id;
				newRow["ItemName"] = item.Name;
				// The new row has ItemValue DBNull until SetValue fills it, so GetString returns
				// null for it.
				newRow["ItemValueID"] = value.ToString();
				m_table.Rows.Add(newRow);
			}
		}

		public bool HasInputValue(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					return true;
				}	
			}
			return false;
		}
		//是否有输入值
		public bool HasInputValueID(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					if(dr["ItemValueID"] != System.DBNull.Value)
					{
						return true;
					}
					return false;
				}	
			}
			return false;
		}

		protected object GetValue(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					return dr["ItemValue"];
				}	
			}
			return null;
		}

		protected object GetValueID(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					// DBNull means no id was ever stored; callers get null, which GetID and
					// GetStringID treat as absent.
					if(dr["ItemValueID"] != System.DBNull.Value)
					{
						return dr["ItemValueID"];
					}
					return null;
				}	
			}
			return null;
		}

		#region private
		private DataTable CreateDataTable(string tableName)
		{
			DataTable table = new DataTable(tableName);

			DataColumn column = table.Columns.Add("ItemId", typeof(Guid));
			column.AllowDBNull = false;
			column.Unique  = true;
			table.Columns.Add("ItemName", typeof(string));
			table.Columns.Add("ItemValue", typeof(string));
			table.Columns.Add("ItemValueID", typeof(string));

			return table;
		}

		private void CopyTempData(XmlDocument doc)
		{
			XmlElement element = doc.CreateElement(FormTempDataValueName);
			if(m_tempVariant != null)
			{
				// Keys are written in the collection's insertion order, each as <ITEM name="..."
				// value="..."/>.
				for(int i=0;i < m_tempVariant.Count; i++)
				{
					XmlElement e0 = doc.CreateElement(FormDataItemName);
					string name = m_tempVariant.Keys[i];
					XmlAttribute attr = doc.CreateAttribute("name");
					attr.Value = name;
					e0.Attributes.Append(attr);
					attr = doc.CreateAttribute("value");
					attr.Value = m_tempVariant[name];
					e0.Attributes.Append(attr);
					element.AppendChild(e0);
				}
			}
			doc.DocumentElement.AppendChild(element);
		}

		private void CopyToDataRow(DataRow destination, XmlElement source)
		{
			// The id attribute must be Guid text; a missing or malformed one throws, aborting Load
			// partway with the rows read so far.
			destination["ItemId"] = new Guid(source.GetAttribute("id"));

			XmlNodeList values = source.GetElementsByTagName(FormDataValueName);
			if(values.Count > 0)
			{
				XmlElement nodeV = (XmlElement)values[0];
				if(nodeV.HasAttribute("id"))
				{
					destination["ItemValueID"] = nodeV.GetAttribute("id");
				}
				XmlNode nodeValue = nodeV.FirstChild;
				if(nodeValue != null)
				{
					destination["ItemValue"] = nodeValue.Value;
				}
				else
				{
					destination["ItemValue"] = string.Empty;
				}
			}
			else
			{
				destination["ItemValue"] = string.Empty;
			}
		}

		private void CopyFormDataRow(XmlDocument doc, DataRow source)
		{
			Guid itemId = (Guid)source["ItemId"];
			// DBNull.ToString gives an empty string, so a row holding only an id is written with
			// empty VALUE text.
			string valueStr = source["ItemValue"].ToString();

			if(! doc.HasChildNodes)
			{
				doc.LoadXml(FormDataXmlFrame);
			}

			XmlElement root = doc.DocumentElement;
			XmlElement element;

			// The frame already holds a Type element, so this branch runs for every row. It
			// replaces the first child of an ITEM already carrying this id and returns; otherwise
			// it falls through to append a new ITEM.
			if(root.HasChildNodes)
			{
				string tmp;
				foreach(XmlElement childElement in root.GetElementsByTagName(FormDataItemName))
				{
					tmp = childElement.GetAttribute("id");
					if(tmp != null && tmp == itemId.ToString())
					{
						element = doc.CreateElement(FormDataValueName);
						//增加id属性
						if(this.HasInputValueID(itemId))
						{
							element.SetAttribute("id",source["ItemValueID"].ToString());
						}
						element.AppendChild(doc.CreateTextNode(valueStr));
						if(childElement.FirstChild != null)
						{
							childElement.ReplaceChild(element, childElement.FirstChild);
						}
						else
						{
							childElement.AppendChild(element);
						}
						return;
					}
				}
			}

			element = doc.CreateElement(FormDataItemName);
			element.SetAttribute("id", itemId.ToString());

			XmlElement valueElement = doc.CreateElement(FormDataValueName);
			//增加id属性
			if(this.HasInputValueID(itemId))
			{
				valueElement.SetAttribute("id",source["ItemValueID"].ToString());
			}
			valueElement.AppendChild(doc.CreateTextNode(valueStr));
			//从11.0版本开始VALUE节点的格式改为：<VALUE id=”0001”>138910000</VALUE>
			element.AppendChild(valueElement);
			root.AppendChild(element);
		}
		#endregion

		#region static field
        /// <summary>
        /// The Type element makes every saved document start with a Type child holding FormItem;
        /// Load skips it by selecting only /FORMDATA/ITEM.
        /// </summary>
        private static string FormDataXmlFrame =
            "<FORMDATA >" +
            "<Type>FormItem</Type>" +//新增存Type
            "</FORMDATA>";
		//表单数据节点名字
		private static string FormDataItemName = "ITEM";
		//表单数据值节点名字
		private static string FormDataValueName = "VALUE";
		//表单临时数据值节点名字
		private static string FormTempDataValueName = "TempVariant";
		#endregion
	}
}
