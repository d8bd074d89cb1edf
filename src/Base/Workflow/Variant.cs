/*
 * Serves as the abstract base for a workflow variable definition: its ID, three localized names, a
 * data type and a default value, held in public fields. A variant is loaded from a `DataRow`,
 * written back to one with `CopyTo`, and exported as a "Variant" XML element with `ExportXml`, all
 * three using the same field names. Subclasses can override `CopyTo` and `ExportXml` to add their
 * own data.
 */
using System;
using System.Data;
using System.Xml;


using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.Organization;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.Manpower;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public abstract class Variant
	{
        public Guid    Id;
        public string  Name;
        public string  Name_CHT;
        public string  Name_EN;
        public DataType DataType;
        public string  DefaultValue;

        public Variant()
        {
           
        }
        /// <summary>
        /// Requires a "DataType" column holding an integer that is cast to `DataType`; the other
        /// columns are read through `DbUtils.GetValue`.
        /// </summary>
        public Variant(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out Id);
            DbUtils.GetValue(dataRow, "Name", out Name);
            DbUtils.GetValue(dataRow, "Name_CHT", out Name_CHT);
            DbUtils.GetValue(dataRow, "Name_EN", out Name_EN);
            DbUtils.GetValue(dataRow, "DefaultValue", out DefaultValue);
            DataType = (DataType)DbUtils.GetInt32Value(dataRow["DataType"]);

        }
        /// <summary>
        /// The row must contain all six columns; `DataRow`'s indexer throws `ArgumentException` for
        /// a missing column name.
        /// </summary>
        public virtual void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = Id;
            dataRow["DataType"] = this.DataType;
            dataRow["Name"] = Name;
            dataRow["Name_CHT"] = Name_CHT;
            dataRow["Name_EN"] = Name_EN;
            dataRow["DefaultValue"] = DefaultValue;
        }
        /// <summary>
        /// Builds the element but does not attach it; the caller must append the returned element
        /// to `xmlDoc`.
        /// </summary>
        public virtual XmlElement ExportXml(XmlDocument xmlDoc)
        {
            XmlElement NodeVariant = xmlDoc.CreateElement("Variant");
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", Id));
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", Name));
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name_CHT", Name_CHT));
            
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name_EN", Name_EN));

            // The data type is written as its integer value, matching how the `DataRow`
            // constructor reads it back.
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "DataType", (int)DataType));
            NodeVariant.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "DefaultValue", DefaultValue));
         


            return NodeVariant;
        }


	}
}
