/*
 * Keeps WorkItem entries as rows of a DataTable held by the EntryCollection base, with the schema
 * taken from WorkItemFactory. The typed methods forward to the base's Base* operations, and the
 * indexer converts between rows and WorkItem objects.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Base.Workflow;

using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow{
    using Kingdee.ERP.HRMS.Common;

	public class WorkItemCollection : EntryCollection ,IList, ICollection, IEnumerable
	{
		public WorkItemCollection()
		{
		}

		public WorkItemCollection(DataTable data) : base(data)
		{
		}

		protected override void InitDataTable()
		{
			this.m_data = WorkItemFactory.Instance.SchemaTable;
		}
		public void Add(WorkItem item)
		{
			base.BaseAdd(item);
		}

		public void AddAt(int pos, WorkItem item)
		{
			base.BaseInsert(pos, item);
		}

		public bool Contains(WorkItem value)
		{
			return base.BaseContains(value);
		}

		public void Remove(WorkItem value)
		{
			base.BaseRemove(value);
		}

		public int IndexOf(WorkItem value)
		{
			return base.BaseIndexOf(value);
		}

		public WorkItem this[int index]
		{
			get
			{
				// Builds a fresh WorkItem over the row on every read, so repeated reads return
				// distinct objects.
				return new WorkItem(this.m_data.Rows[index]);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException("value");
				}
				// Writes the item's values into the existing row rather than replacing the row.
				value.CopyTo(this.m_data.Rows[index]);
			}
		}
		protected override object GetItem(int index)
		{
			return this[index];
		}
		protected override void SetItem(int index, object value)
		{
			this[index] = (WorkItem)value;
		}
		
	}
}
