/*
 * A typed list of process instances stored as rows of a DataTable, whose schema InitDataTable
 * takes from ProcessInstanceFactory. The typed Add, AddAt, Contains, Remove and IndexOf pass
 * values to the base-class helpers. The indexer builds a new ProcessInstance from a row on read,
 * and on write it copies a value's fields into the existing row. GetItem and SetItem send the
 * untyped IList access through that same indexer.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessInstanceCollection :
        EntryCollection, IList, ICollection, IEnumerable
    {
        public ProcessInstanceCollection() { }

        public ProcessInstanceCollection(DataTable data) : base(data) { }

        protected override void InitDataTable()
        {
            this.m_data = ProcessInstanceFactory.Instance.SchemaTable;
        }

        #region IList 成员

        #region 自定义方法

        public void Add(ProcessInstance item)
        {
            BaseAdd(item);
        }

        public void AddAt(int pos, ProcessInstance item)
        {
            BaseInsert(pos, item);
        }

        public bool Contains(ProcessInstance value)
        {
            return BaseContains(value);
        }

        public void Remove(ProcessInstance value)
        {
            BaseRemove(value);
        }

        public int IndexOf(ProcessInstance value)
        {
            return BaseIndexOf(value);
        }

        #endregion

        public ProcessInstance this[int index]
        {
            // Every read creates a new object, so two reads of the same index never return the
            // same instance.
            get { return new ProcessInstance(this.m_data.Rows[index]); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                // Copies into the existing row rather than replacing it, so the row count never
                // changes, and a null value throws before the row is touched.
                value.CopyTo(this.m_data.Rows[index]);
            }
        }

        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            // A value of another type fails this cast with InvalidCastException before the null
            // check is reached.
            this[index] = (ProcessInstance)value;
        }

        #endregion
    }
}
