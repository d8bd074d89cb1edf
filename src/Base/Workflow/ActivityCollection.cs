/*
 * Typed list of workflow activities stored as rows of a DataTable whose schema comes from
 * ActivityFactory. Rows become Activity objects on read and are filled from Activity objects on
 * write, and untyped IList access in the base goes through the typed indexer.
 */
using System;

namespace Kingdee.ERP.HRMS.Base.Workflow 
{
	using System;
	using System.Collections;
	using System.Data;
	using Kingdee.ERP.HRMS.Common;

	public class ActivityCollection : EntryCollection, IList
	{
		public ActivityCollection() : base()
		{
		}

		public ActivityCollection(DataTable data) : base(data)
		{
		}

		protected override void InitDataTable()
		{
			this.m_data = ActivityFactory.Instance.SchemaTable;
		}

		public void Add(Activity item)
		{
			this.BaseAdd(item);
		}

		public void AddAt(int pos, Activity item)
		{
			this.BaseInsert(pos, item);
		}

		public bool Contains(Activity value)
		{
			return this.BaseContains(value);
		}

		public void Remove(Activity value)
		{
			this.BaseRemove(value);
		}

		public int IndexOf(Activity value)
		{
			return this.BaseIndexOf(value);
		}

		public new Activity this[int index]
		{
			get
			{
				// Each read wraps the row in a new Activity, so two reads of one index give
				// distinct objects.
				return new Activity(this.m_data.Rows[index]);
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentException("value");
				}
	
				value.CopyTo(this.m_data.Rows[index]);
			}
		}

		protected override object GetItem(int index)
		{
			return this[index];
		}

		protected override void SetItem(int index, object value)
		{
			this[index] = (Activity) value;
		}
	}
}
