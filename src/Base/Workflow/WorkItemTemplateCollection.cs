/*
 * A typed list of work item templates stored as rows of a DataTable, whose schema InitDataTable
 * takes from WorkItemTemplateFactory. The typed methods pass values to the base-class helpers, and
 * the indexer builds a new WorkItemTemplate from a row on read. On write, the indexer copies a
 * value into the existing row.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Data.OleDbWF;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class WorkItemTemplateCollection : EntryCollection, IList, ICollection, IEnumerable
    {
        public WorkItemTemplateCollection() { }

        public WorkItemTemplateCollection(DataTable data) : base(data) { }

        protected override void InitDataTable()
        {
            this.m_data = WorkItemTemplateFactory.Instance.SchemaTable;
        }

        #region IList 成员

        #region 自定义方法

        public void Add(WorkItemTemplate item)
        {
            BaseAdd(item);
        }

        public void AddAt(int pos, WorkItemTemplate item)
        {
            BaseInsert(pos, item);
        }

        public bool Contains(WorkItemTemplate value)
        {
            return BaseContains(value);
        }

        public void Remove(WorkItemTemplate value)
        {
            BaseRemove(value);
        }

        public int IndexOf(WorkItemTemplate value)
        {
            return BaseIndexOf(value);
        }
        #endregion

        public WorkItemTemplate this[int index]
        {
            // Every read creates a new object from the row, so reads of the same index never
            // return the same instance.
            get { return new WorkItemTemplate(this.m_data.Rows[index]); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                // Copies over the row already at index, so the row count stays the same; null is
                // rejected before the row is touched.
                value.CopyTo(this.m_data.Rows[index]);
            }
        }

        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            // Untyped IList writes go through the typed indexer, and a value of another type fails
            // this cast with InvalidCastException.
            this[index] = (WorkItemTemplate)value;
        }

        #endregion
    }
}
