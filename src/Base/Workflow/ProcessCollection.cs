/*
 * A typed list of workflow processes stored as rows of a DataTable, whose schema InitDataTable
 * takes from ProcessFactory. The typed methods pass values to the base-class helpers. The indexer
 * builds a new Process from a row on read and copies a value into the existing row on write, and
 * IList access goes through the same indexer. CopyTo pulls the Id of every process into a
 * caller-supplied array.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessCollection :
        EntryCollection, IList, ICollection, IEnumerable
    {
        public ProcessCollection() { }

        public ProcessCollection(DataTable data) : base(data) { }

        protected override void InitDataTable()
        {
            this.m_data = ProcessFactory.Instance.SchemaTable;
        }

        #region IList 成员

        #region 自定义方法

        public void Add(Process item)
        {
            BaseAdd(item);
        }

        public void AddAt(int pos, Process item)
        {
            BaseInsert(pos, item);
        }

        public bool Contains(Process value)
        {
            return BaseContains(value);
        }

        public void Remove(Process value)
        {
            BaseRemove(value);
        }

        public int IndexOf(Process value)
        {
            return BaseIndexOf(value);
        }

        #endregion

        public Process this[int index]
        {
            // Every read builds a new Process, so reads of the same index never return the same
            // object.
            get { return new Process(this.m_data.Rows[index]); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                // The write copies into the row already at index, so the row count stays the same;
                // null is rejected before the row is touched.
                value.CopyTo(this.m_data.Rows[index]);
            }
        }

        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            this[index] = (Process)value;
        }

        /// <summary>
        /// Writes each Id in row order starting at slot 0. The array needs at least Count slots, or
        /// IndexOutOfRangeException is thrown partway through, and slots past Count are left as
        /// they were.
        /// </summary>
        public void CopyTo(Guid[] processIds)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Builds a whole Process for each row just to read its Id.
                processIds[i] = this[i].Id;
            }
        }

        #endregion
    }
}
