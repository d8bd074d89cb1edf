/*
 * Keeps the values entered on a workflow form in an in-memory DataTable, with one row per form
 * item, built from a FORMDATA XML string. Key-data lookups scan the form's items for a key item
 * whose KeyDataID matches, then read that item's row by ItemId. SetValue and SetValueID add a row
 * on the first write for an item and overwrite the column afterwards. CopyToXmlString rebuilds the
 * XML from the rows present at that moment.
 */
using System;
using System.Data;
using System.Xml;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class FormData
	{
		private static string FormDataXmlFrame = "<FORMDATA ></FORMDATA>";
		//表单数据节点名字
		private static string FormDataItemName = "ITEM";
		//表单数据值节点名字
		private static string FormDataValueName = "VALUE";

		private string m_xmlString;
		/// <summary>
		/// Holds one row per form item; ItemId is unique and non-null, so at most one row matches
		/// any item.
		/// </summary>
		private DataTable m_table;
		private Kingdee.ERP.HRMS.Form.Form m_form;
		private ProcessInstance m_processIns;
		private FormItemCollection m_items;

		public FormData(string xmlString, Kingdee.ERP.HRMS.Form.Form form)
		{
			m_xmlString = xmlString;
			m_form = form;
			m_items = form.AllItems;

			m_table = CreateDataTable("FormData");
			
			if(m_xmlString != null && m_xmlString != string.Empty)
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities named in the
				// text.
				doc.XmlResolver = null;
				doc.LoadXml(m_xmlString);

				if(doc.HasChildNodes)
				{
					DataRow dr;
					// Each child of the root becomes a row; a repeated item id makes Rows.Add
					// throw because ItemId is unique.
					foreach(XmlElement childElement in doc.DocumentElement.ChildNodes)
					{
						dr = m_table.NewRow();
						CopyToDataRow(dr, childElement);
						m_table.Rows.Add(dr);
					}
				}
			}
		}

		public FormData(Kingdee.ERP.HRMS.Form.Form form):this(null, form)
		{
			
		}

		public Kingdee.ERP.HRMS.Form.Form Form
		{
			get
			{
				return m_form;
			}
		}

		public ProcessInstance ProcessInstance
		{
			get
			{
				return m_processIns;
			}
			set
			{
				m_processIns = value;
			}
		}

		public string GetStringID(ProcessFormKeyData keyData)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == keyData.ID)
				{
					return GetStringID(item);
				}
			}

			return null;
		}

		public Guid GetID(ProcessFormKeyData keyData)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == keyData.ID)
				{
					return GetID(item);
				}
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Unlike the other key-data lookups, this keeps scanning past a matching item whose value
		/// is null or empty, so the first non-empty value among matching key items wins.
		/// </summary>
		public string GetString(ProcessFormKeyData keyData)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == keyData.ID)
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

		public object GetValue(ProcessFormKeyData keyData)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == keyData.ID)
				{
					return GetValue(item);
				}
			}

			return null;
		}

		public object GetValueID(ProcessFormKeyData keyData)
		{
			foreach(FormItem item in m_items)
			{
				if(item.IsKeyData && item.KeyDataID == keyData.ID)
				{
					return GetValueID(item);
				}
			}

			return null;
		}

		public Guid GetID(FormItem item)
		{
			object valueId = GetValueID(item);
			// A non-empty id string must parse as a Guid, otherwise the Guid constructor throws
			// FormatException.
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
					// The as cast turns a DBNull ItemValue, as left by a row created through
					// SetValueID, into null.
					return dr["ItemValue"] as string;
				}	
			}
			return null;
		}

		public object GetValue(FormItem item)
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

		public object GetValueID(FormItem item)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(item.Id) == true)
				{
					// DBNull means no id was ever stored for the row; callers get null rather than
					// DBNull.
					if(dr["ItemValueID"] != System.DBNull.Value)
					{
						return dr["ItemValueID"];
					}
					return null;
				}	
			}
			return null;
		}

		// 设置Form中的一条记录的值
		public void SetValue(FormItem item, object value)
		{
			// HasInputValue only checks that a row exists, so an item first given an id through
			// SetValueID is updated here rather than added twice.
			if(HasInputValue(item))
			{
				foreach(DataRow dr in m_table.Rows)
				{
					if(dr["ItemId"].Equals(item.Id) == true)
					{
						// Values are stored as text through ToString, so a null value throws and
						// the number 42 is kept as "42".
						dr["ItemValue"] = value.ToString();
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
			if(HasInputValue(item))
			{
				foreach(DataRow dr in m_table.Rows)
				{
					if(dr["ItemId"].Equals(item.Id) == true)
					{
						dr["ItemValueID"] = value.ToString();
					}	
				}
			}
			else
			{
				// The new row leaves ItemValue as DBNull until SetValue fills it.
				DataRow newRow = m_table.NewRow();
				newRow["ItemId"] = item.Id;
				newRow["ItemName"] = item.Name;
				newRow["ItemValueID"] = value.ToString();
				m_table.Rows.Add(newRow);
			}
		}

		// 判断是否已存在对应表单项的记录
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

		public bool HasInputValueID(Guid itemId)
		{
			foreach(DataRow dr in m_table.Rows)
			{
				if(dr["ItemId"].Equals(itemId) == true)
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

		// 把表单的Records复制到DataTable中
		public DataTable CopyToTable()
		{
			// Hands out the table itself, so edits to the returned table change this object's
			// data.
			return m_table;
		}
		// 把表单的Records复制到XMLString中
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

			return doc.InnerXml;
		}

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

		private void CopyToDataRow(DataRow destination, XmlElement source)
		{
			// The id attribute must hold Guid text; a missing or malformed one throws here.
			destination["ItemId"] = new Guid(source.GetAttribute("id"));

			// Only the first VALUE element is read. Its id attribute, if any, fills ItemValueID
			// and its first child node's value fills ItemValue, e.g. <VALUE id="7">abc</VALUE>
			// gives ItemValueID "7" and ItemValue "abc".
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
			// DBNull.ToString yields an empty string, so a row holding only an id is written with
			// empty VALUE text.
			string valueStr = source["ItemValue"].ToString();

			if(! doc.HasChildNodes)
			{
				doc.LoadXml(FormDataXmlFrame);
			}

			XmlElement root = doc.DocumentElement;
			XmlElement element;

			// Searches existing ITEM elements for this id; on a match the first child is replaced
			// by a fresh VALUE element and the method returns without adding another ITEM.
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

			// No ITEM with this id exists yet, so one is appended holding a single VALUE element,
			// e.g. <ITEM id="..."><VALUE id="7">abc</VALUE></ITEM>.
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
	}
}
