/*
 * A typed list of services kept as rows of a DataTable, whose schema InitDataTable takes from
 * ServiceFactory. The typed methods hand values to the base-class helpers. The indexer builds a
 * new Service from a row on read and copies a value into the existing row on write.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Human
{
	public class ServiceCollection : EntryCollection, IList, ICollection, IEnumerable
	{
		public ServiceCollection() {}
		public ServiceCollection(DataTable data) : base(data) {}
		protected override void InitDataTable()
		{
			this.m_data = ServiceFactory.Instance.SchemaTable;
		}

		#region IList 成员

		#region 自定义方法
		public void Add(Service item)
		{
			base.BaseAdd(item);
		}

		public void AddAt(int pos, Service item)
		{
			base.BaseInsert(pos, item);
		}

		public bool Contains(Service value)
		{
			return base.BaseContains(value);
		}

		public void Remove(Service value)
		{
			base.BaseRemove(value);
		}

		public int IndexOf(Service value)
		{
			return base.BaseIndexOf(value);
		}
		#endregion

        public Service this[int index]
		{
			// Every read creates a new Service, so reads of the same index never share an
			// instance.
			get { return new Service(this.m_data.Rows[index]); }
			set
			{
				// A null value throws before CopyTo, so the row stays unchanged.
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
			// Untyped IList writes arrive here; a value that is not a Service fails the cast with
			// InvalidCastException.
			this[index] = (Service)value;
		}

		#endregion
	}
}
