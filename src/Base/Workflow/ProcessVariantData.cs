/*
 * Holds the form variables of one process instance and turns them to and from a FORMDATA XML
 * string. Variables live in a DataTable with one row per unique Guid ItemId; each row has a text
 * value and a separate ID value. Separate name/value temporary variables are kept in a
 * NameValueCollection. Load rebuilds the table from XML, and CopyToXmlString writes both stores
 * back in the same shape. Setters update a matching row or add a new one. Getters and the
 * HasInputValue checks scan the rows in order and stop at the first matching ItemId.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections.Specialized;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 表单数据收集类
	/// </summary>
	public class ProcessVariantData : IProcessData
	{
        #region Private Attribute

        /// <summary>
        /// Every serialized document starts from this root. Load reads the Variant elements
        /// directly under FORMDATA, and the template's Type child is carried into each output.
        /// </summary>
        private static string FormDataXmlFrame = "<FORMDATA ><Type>Variant</Type></FORMDATA>";
        private static string FormDataItemName = "Variant";
        private static string FormDataValueName = "VALUE";
        /// <summary>
        /// Temporary variables are written as Variant elements nested under an element of this
        /// name, each holding name and value attributes.
        /// </summary>
        private static string FormTempDataValueName = "TempVariant";
        private ProcessInstance m_processInstance;
		private DataTable m_table;
        /// <summary>
        /// Created only on the first SetTempValue, so it stays null until a temporary value is set.
        /// </summary>
        private NameValueCollection m_tempVariant;

        #endregion

        #region Constructor

        /// <summary>
        /// Without an instance, ProcessInstance stays null and the table starts empty.
        /// </summary>
        protected internal ProcessVariantData()
		{
            m_table = CreateDataTable("FormData");
		}
		
		protected internal ProcessVariantData(ProcessInstance instance)
		{
			m_processInstance = instance;
            m_table = CreateDataTable("FormData");
			
			// Load creates a fresh table again, so rows come only from the instance's saved XML.
			if(instance.FormDataString != null)
			{
				Load(instance.FormDataString);
			}
		}
        #endregion

        #region Public Property

        /// <summary>
        /// 对应工作的流程
        /// </summary>
        public ProcessInstance ProcessInstance
		{
			get { return m_processInstance; }
		}

        #endregion 

        #region Public Mehtod

        /// <summary>
        /// ItemId is unique, so the first match decides. The result is null both when no row
        /// matches and when the row's ItemValueID is unset (DBNull).
        /// </summary>
        public string GetStringID(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        if (dr["ItemValueID"] != DBNull.Value)
                        {
                            return dr["ItemValueID"].ToString();
                        }
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Missing rows, unset IDs and empty strings all give Guid.Empty. Any other text is parsed
        /// by the Guid constructor, which throws if the text is not in Guid format.
        /// </summary>
        public Guid GetID(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        object value;
                        if (dr["ItemValueID"] != DBNull.Value)
                        {
                            value = dr["ItemValueID"];
                        }
                        else
                        {
                            value = null;
                        }
                        if (value == null || (string)value == string.Empty)
                        {
                            return Guid.Empty;
                        }
                        return new Guid((string)value);
                    }
                }
            }
            return Guid.Empty;
        }

        public string GetString(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        // An unset ItemValue is DBNull, whose ToString is the empty string. A row
                        // created only by SetValueID therefore yields null here.
                        string value = dr["ItemValue"].ToString();
                        if (value != null && value != string.Empty)
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on ItemName, which is not unique, so the first row with that name and a
        /// non-empty value wins. Rows rebuilt by Load carry no name and never match.
        /// </summary>
        public string GetStringByName(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemName"].Equals(name.Name))
                    {
                        string value = dr["ItemValue"].ToString();
                        if (value != null && value != string.Empty)
                        {
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 设定表单中的变量
        /// </summary>
        /// <param name="name">变量</param>
        /// <param name="value">变量的值</param>
        public void SetValue(ProcessFormKeyData name, string value)
        {
            // An existing row keeps its ItemName and ItemValueID; only ItemValue changes. A new
            // row leaves ItemValueID unset. HasInputValue returns false for a null name, so the
            // else branch would then read name.ID, and callers must pass a non-null name.
            if (HasInputValue(name))
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        dr["ItemValue"] = value;
                    }
                }
            }
            else
            {
                DataRow dr = m_table.NewRow();
                dr["ItemId"] = name.ID;
                dr["ItemName"] = name.Name;
                dr["ItemValue"] = value;
                m_table.Rows.Add(dr);
            }

        }

        /// <summary>
        /// This mirrors SetValue for the ID column. A new row leaves ItemValue unset, so GetString
        /// returns null for it and serialization writes empty text.
        /// </summary>
        public void SetValueID(ProcessFormKeyData name, string value)
        {
            if (HasInputValue(name))
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        dr["ItemValueID"] = value;
                    }
                }
            }
            else
            {
                DataRow dr = m_table.NewRow();
                dr["ItemId"] = name.ID;
                dr["ItemName"] = name.Name;
                dr["ItemValueID"] = value;
                m_table.Rows.Add(dr);
            }
        }

        /// <summary>
        /// The array holds one entry per row, in insertion or load order.
        /// </summary>
        public Guid[] GetItems()
        {
            Guid[] ids = new Guid[m_table.Rows.Count];
            int i = 0;

            foreach (DataRow dr in m_table.Rows)
            {
                ids[i++] = (Guid)dr["ItemId"];
            }

            return ids;
        }

        public string CopyToXmlString()
        {
            // Both constructors and Load assign the table, so this branch returns null only if the
            // field has been left unassigned.
            if (m_table == null)
            {
                return null;
            }

            // Each call builds a new document from the template, so repeated calls never
            // accumulate elements.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDataXmlFrame);

            foreach (DataRow row in m_table.Rows)
            {
                CopyFormDataRow(doc, row);
            }

            // Temporary data is appended after all rows, and its container element is written even
            // when there are no temporary values.
            CopyTempData(doc);

            return doc.InnerXml;
        }

        /// <summary>
        /// The table is replaced before parsing, so earlier rows are dropped. Temporary values are
        /// not cleared: loaded ones are merged into any existing collection, overwriting only equal
        /// keys.
        /// </summary>
        public void Load(string xmlString)
        {
            m_table = CreateDataTable("FormData");

            if (xmlString != null && xmlString != string.Empty)
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external resources such as
                // DTDs.
                doc.XmlResolver = null;
                doc.LoadXml(xmlString);

                if (doc.HasChildNodes)
                {
                    // The absolute path matches only Variant elements that are direct children of
                    // FORMDATA, so the nested temporary Variant elements are not read as rows.
                    XmlNodeList nodes = doc.DocumentElement.SelectNodes("/FORMDATA/" + FormDataItemName);

                    foreach (XmlElement element in nodes)
                    {
                        DataRow row = m_table.NewRow();

                        CopyToDataRow(row, element);
                        // Two elements with the same id violate the column's Unique constraint,
                        // and Rows.Add throws a ConstraintException.
                        m_table.Rows.Add(row);
                    }

                    nodes = doc.DocumentElement.SelectNodes("/FORMDATA/" + FormTempDataValueName + "/Variant");

                    foreach (XmlElement element in nodes)
                    {
                        // Both attributes must be present; a missing one gives a null attribute,
                        // and reading its Value throws.
                        SetTempValue(element.Attributes["name"].Value, element.Attributes["value"].Value);
                    }

                }
            }
        }

        /// <summary>
        /// True when a row exists, whether or not either of its value columns is set.
        /// </summary>
        public bool HasInputValue(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This separates a row that has its ItemValueID set from one created only through
        /// SetValue.
        /// </summary>
        public bool HasInputValueID(ProcessFormKeyData name)
        {
            if (name != null)
            {
                foreach (DataRow dr in m_table.Rows)
                {
                    if (dr["ItemId"].Equals(name.ID))
                    {
                        if (dr["ItemValueID"] != DBNull.Value)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// CopyFormDataRow uses this Guid overload to decide whether to write the VALUE element's
        /// id attribute.
        /// </summary>
        public bool HasInputValueID(Guid id)
        {
            foreach (DataRow dr in m_table.Rows)
            {
                if (dr["ItemId"].Equals(id))
                {
                    if (dr["ItemValueID"] != DBNull.Value)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        public void SetTempValue(string name, string value)
        {
            if (m_tempVariant == null)
            {
                m_tempVariant = new NameValueCollection();
            }

            // The indexer replaces any earlier value for the key. Keys in a NameValueCollection
            // built with the default constructor compare case-insensitively.
            m_tempVariant[name] = value;
            
        }

        public string GetTempValue(string name)
        {
            if (m_tempVariant == null)
            {
                return null;
            }

            return m_tempVariant[name];
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Returns null only when no row matches. A matching row with an unset value gives
        /// DBNull.Value.
        /// </summary>
        protected object GetValue(Variant item)
        {

            foreach (DataRow dr in m_table.Rows)
            {
                if (dr["ItemId"].Equals(item.Id))
                {
                    return dr["ItemValue"];
                }
            }

            return null;

        }

        private DataTable CreateDataTable(string tableName)
        {
            DataTable ret = new DataTable(tableName);

            // ItemId is non-null and unique, and every lookup here relies on that to stop at the
            // first match.
            DataColumn column = ret.Columns.Add("ItemId", typeof(System.Guid));
            column.AllowDBNull = false;
            column.Unique = true;

            ret.Columns.Add("ItemName", typeof(string));
            ret.Columns.Add("ItemValue", typeof(string));
            ret.Columns.Add("ItemValueID", typeof(string));

            return ret;
        }

        private void CopyTempData(XmlDocument doc)
        {
            XmlElement tmpTempElement = doc.CreateElement(FormTempDataValueName);

            if (m_tempVariant != null)
            {
                // The keys are walked by index, and each one becomes a Variant element with name
                // and value attributes. This is the same shape that Load reads back under
                // TempVariant.
                for (int i = 0; i < m_tempVariant.Count; i++)
                {
                    XmlElement tempElement = doc.CreateElement(FormDataItemName);

                    String tempKey = m_tempVariant.Keys[i];
                    
                    XmlAttribute attribute = doc.CreateAttribute("name");
                    attribute.Value = tempKey;
                    tempElement.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("value");
                    attribute.Value = m_tempVariant[tempKey];
                    tempElement.Attributes.Append(attribute);

                    tmpTempElement.AppendChild(tempElement);

                }
            }

            doc.DocumentElement.AppendChild(tmpTempElement);
        }

        private void CopyToDataRow(DataRow destination, XmlElement source)
        {
            // The id attribute is parsed by the Guid constructor, which throws on a missing or
            // malformed id. ItemName is never read from XML, so it stays unset after Load.
            destination["ItemId"] = new Guid(source.GetAttribute("id"));
            // This finds VALUE elements anywhere below the item, but only the first one is used.
            XmlNodeList nodes = source.GetElementsByTagName(FormDataValueName);
            if (nodes.Count > 0)
            {
                XmlElement node = (XmlElement)nodes[0];
                if (node.HasAttribute("id"))
                {
                    destination["ItemValueID"] = node.GetAttribute("id");
                }
                XmlNode child = node.FirstChild;

                if (child != null)
                {
                    // An empty VALUE element has no child and falls to the empty-string branch
                    // below.
                    destination["ItemValue"] = child.Value;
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
            // An unset ItemValue becomes the empty string through ToString.
            Guid itemId = (Guid)source["ItemId"];
            string itemValue = source["ItemValue"].ToString();


            // CopyToXmlString always loads the template first, so this reload applies only to a
            // document passed in empty.
            if (!doc.HasChildNodes)
            {
                doc.LoadXml(FormDataXmlFrame);
            }

            XmlElement root = doc.DocumentElement;

            // ItemId is unique, so during CopyToXmlString no earlier Variant element carries this
            // id, and the row is added by the block below. TempVariant is appended after the rows,
            // so it is never searched here.
            if (root.HasChildNodes)
            {
                foreach (XmlElement element in root.GetElementsByTagName(FormDataItemName))
                {
                    string id = element.GetAttribute("id");

                    // GetAttribute returns an empty string, not null, when the attribute is
                    // missing. The comparison works because ids are written with the same
                    // itemId.ToString().
                    if (id != null && id == itemId.ToString())
                    {
                        //找到匹配将记录信息覆盖
                        XmlElement node = doc.CreateElement(FormDataValueName);
                        // The id attribute is written only when this row's ItemValueID is set, so
                        // an unset ID is left out instead of written as an empty value.
                        if (HasInputValueID(itemId))
                        {
                            node.SetAttribute("id", source["ItemValueID"].ToString());
                        }
                        node.AppendChild(doc.CreateTextNode(itemValue));

                        if (element.FirstChild != null)
                        {
                            // Only the first child is replaced, so an element holding several
                            // children keeps the rest.
                            element.ReplaceChild(node, element.FirstChild);
                        }
                        else
                        {
                            element.AppendChild(node);
                        }

                        return;
                    }
                }
            }

            {
                // Builds a Variant element with this item's id attribute and one VALUE child
                // holding the text and the optional id. CopyToDataRow reads exactly this shape
                // back.
                XmlElement element = doc.CreateElement(FormDataItemName);
                element.SetAttribute("id", itemId.ToString());

                XmlElement node = doc.CreateElement(FormDataValueName);
                if (HasInputValueID(itemId))
                {
                    node.SetAttribute("id", source["ItemValueID"].ToString());
                }
                node.AppendChild(doc.CreateTextNode(itemValue));

                element.AppendChild(node);

                root.AppendChild(element);
            }
        }

		#endregion
	}

    /// <summary>
    /// 生成一般变量的工厂，可以根据创建者和Id生成相应的变量
    /// </summary>
    public abstract class VariantFactory
    {
        /// <summary>
        /// 获取指定数据的变量动作对象
        /// </summary>
        /// <param name="dataRow">数据记录对象</param>
        /// <returns>创建的变量对象实例</returns>
        public abstract Variant GetVariant(DataRow dataRow);

        /// <summary>
        /// 根据变量类型，变量ID等获取唯一的变量
        /// </summary>
        /// <param name="variantId">变量ID</param>
        /// <returns>变量对应的实例</returns>
        public abstract Variant GetVariant(Guid variantId);
    }

}
