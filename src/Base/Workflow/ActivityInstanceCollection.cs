/*
 * A typed list of activity instances kept as rows of one DataTable whose schema comes from
 * ActivityInstanceFactory. Reads wrap a row in a new ActivityInstance, and writes copy an
 * instance's values back into a row. Add, insert, find and remove pass straight to the base
 * collection.
 */
using System;
using System.Data;
using System.Collections;
using System.EnterpriseServices;

using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class ActivityInstanceCollection : EntryCollection, IList
	{
		public ActivityInstanceCollection()
        {
        }

        public ActivityInstanceCollection(System.Data.DataTable data) : base(data)
        {
        }

        /// <summary>
        /// The backing table is taken from the factory's schema, so every row has the columns
        /// ActivityInstance reads and writes.
        /// </summary>
        protected override void InitDataTable()
        {
            m_data = ActivityInstanceFactory.Instance.SchemaTable;
        }

        public void Add(ActivityInstance item)
        {
            BaseAdd(item);
        }

        public void AddAt(int pos, ActivityInstance item)
        {
            BaseInsert(pos, item);
        }

        public bool Contains(ActivityInstance value)
        {
            return BaseContains(value);
        }

        public void Remove(ActivityInstance value)
        {
            BaseRemove(value);
        }

        public int IndexOf(ActivityInstance value)
        {
            return BaseIndexOf(value);
        }

        public ActivityInstance this[int index]
        {
            get
            {
                // Each read builds a fresh wrapper around the row. Changes to the returned object
                // reach the table only when it is assigned back through this indexer.
                return new ActivityInstance(m_data.Rows[index]);
            }
            set
            {
                if (value == null) { throw new ArgumentException("value"); }
                // Overwrites the existing row in place, so the row count and row order stay the
                // same.
                value.CopyTo(m_data.Rows[index]);
            }
        }

        /// <summary>
        /// Untyped reads and writes go through the typed indexer, so a value that is not an
        /// ActivityInstance fails at the cast in SetItem.
        /// </summary>
        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            this[index] = (ActivityInstance)value;
        }
	}
}
