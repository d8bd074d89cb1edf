/*
 * Holds a work-item template tied to an activity. It loads from and copies to a DataRow with the
 * same four columns, exposes its Id through IEntry, and exports itself to XML.
 */
using System;
using System.Data;
using System.Xml;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.XmlEntity;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class WorkItemTemplate : IEntry
    {
        public Guid Id;
        public Guid ActivityId;
        public string Subject;
        public string Content;

        public WorkItemTemplate()
        {
        }

        public WorkItemTemplate(DataRow dataRow)
        {
            // Each column is read by name through DbUtils.GetValue; CopyTo writes back to the same
            // four column names.
            DbUtils.GetValue(dataRow, "Id", out this.Id);
            DbUtils.GetValue(dataRow, "ActivityId", out this.ActivityId);
            DbUtils.GetValue(dataRow, "Subject", out this.Subject);
            DbUtils.GetValue(dataRow, "Content", out this.Content);
        }

        /// <summary>
        /// 工作项对应的活动定义
        /// </summary>
        public Activity Activity
        {
            // The activity is looked up through ActivityFactory on every read and is not cached.
            get { return ActivityFactory.Instance.GetActivity(this.ActivityId); }
        }

        #region IEntry 成员

        Guid IEntry.ID
        {
            get { return this.Id; }
        }

        #endregion

        #region 拷入/导出方法

        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = this.Id;
            dataRow["ActivityId"] = this.ActivityId;
            dataRow["Subject"] = this.Subject;
            dataRow["Content"] = this.Content;
        }

        public XmlElement ExportXml(XmlDocument xmlDoc)
        {
            // Only Id, Subject and Content are exported; ActivityId is not written to the element.
            XmlElement element = xmlDoc.CreateElement("WorkItemTemplate");
            element.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", this.Id));
            element.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Subject", this.Subject));
            element.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Content", this.Content));
            return element;
        }
        #endregion
    }
}
