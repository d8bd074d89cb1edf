/*
 * Represents one traversal of a workflow transition within a process instance, linking the
 * activity instance it left to the one it entered. Instances are filled from a DataRow and written
 * back with CopyTo using the same six column names, so the two must stay in step. From and To
 * resolve activity instances through ActivityInstanceFactory on every access, while Definition
 * loads the Transition once and caches it. ExportXml serializes the fields together with a nested
 * definition summary.
 */
using System;
using System.Data;
using System.Xml;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class TransitionInstance : IEntry
    {
        public Guid Id;
        public Guid DefinitionId;
        public Guid ProcessInstId;
        public Guid FromActivityInstId;
        public Guid ToActivityInstId;
        public DateTime CreationTime;
        /// <summary>
        /// Cache for Definition; because it is internal, code in the same assembly can preset it
        /// and skip the factory lookup.
        /// </summary>
        internal Transition _definition;
        public TransitionInstance()
        {
        }
        public TransitionInstance(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out Id);
            DbUtils.GetValue(dataRow, "DefinitionId", out DefinitionId);
            DbUtils.GetValue(dataRow, "ProcessInstId", out ProcessInstId);
            DbUtils.GetValue(dataRow, "FromActivityInstId", out FromActivityInstId);
            DbUtils.GetValue(dataRow, "ToActivityInstId", out ToActivityInstId);
            DbUtils.GetValue(dataRow, "CreationTime", out CreationTime);
        }
        #region Object Relations
        /// <summary>
        /// Explicit IEntry implementation that exposes Id without adding a second public member.
        /// </summary>
        Guid IEntry.ID
        {
            get { return Id; }
        }
        /// <summary>
        /// Each read asks the factory again; unlike Definition, nothing is cached here.
        /// </summary>
        public ActivityInstance From
        {
            get
            {
                return ActivityInstanceFactory.Instance.GetActivityInstance(FromActivityInstId);
            }
        }
        public ActivityInstance To
        {
            get
            {
                return ActivityInstanceFactory.Instance.GetActivityInstance(ToActivityInstId);
            }
        }
        #endregion
        #region Copy
        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = Id;
            dataRow["DefinitionId"] = DefinitionId;
            dataRow["ProcessInstId"] = ProcessInstId;
            dataRow["FromActivityInstId"] = FromActivityInstId;
            dataRow["ToActivityInstId"] = ToActivityInstId;
            dataRow["CreationTime"] = CreationTime;
        }
        #endregion
        #region Object Interface
        public Transition Definition
        {
            get
            {
                if (_definition == null)
                    _definition = TransitionFactory.Instance.GetTransition(DefinitionId);
                return _definition;
            }
        }
        public XmlElement ExportXml(XmlDocument xmlDoc)
        {
            XmlElement result = xmlDoc.CreateElement("TransitionInstance");
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", Id));
            // Writes a Definition element where a plain DefinitionId would otherwise go; building
            // it reads Definition, which may trigger the factory lookup.
            result.AppendChild(this.ExportDefinitionInfo(xmlDoc));
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ProcessInstId", ProcessInstId));
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "FromActivityInstId", FromActivityInstId));
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ToActivityInstId", ToActivityInstId));
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "CreationTime", CreationTime));
            return result;
        }
        #endregion
        #region Private Member
        /// <summary>
        /// Produces a Definition element holding the definition id and the transition's name,
        /// loaded through the cached Definition property.
        /// </summary>
        private XmlElement ExportDefinitionInfo(XmlDocument xmlDoc)
        {
            XmlElement result = xmlDoc.CreateElement("Definition");
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", DefinitionId));
            result.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", this.Definition.Name));
            return result;
        }
        #endregion
    }
}
