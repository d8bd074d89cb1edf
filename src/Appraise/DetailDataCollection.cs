/*
 * A typed view over rows of detail data. The only constructor takes an existing DataTable, and
 * InitDataTable throws, so the rows always come from that table. The typed methods pass values to
 * the base-class helpers, and the indexer builds a new DetailData from a row on each read.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Appraise
{
	public class DetailDataCollection
		: EntryCollection, IList, ICollection, IEnumerable
	{
		public DetailDataCollection(DataTable data) : base(data) {}
		
		protected override void InitDataTable()
		{
			// This class provides no schema of its own, so any call to this method ends in an
			// exception.
			throw new System.Exception("Not supported.");
		}

		#region IList 成员

		#region 自定义方法

		public void Add(DetailData item)
		{
			base.BaseAdd(item);
		}

		public void AddAt(int pos, DetailData item)
		{
			base.BaseInsert(pos, item);
		}

		public bool Contains(DetailData value)
		{
			return base.BaseContains(value);
		}

		public void Remove(DetailData value)
		{
			base.BaseRemove(value);
		}

		public int IndexOf(DetailData value)
		{
			return base.BaseIndexOf(value);
		}
		#endregion

        public DetailData this[int index]
		{
			// Each read wraps the row in a new DetailData, so reads of the same index never share
			// an object.
			get { return new DetailData(this.m_data.Rows[index]); }
			set
			{
				if (value == null)
				{
					throw new ArgumentException("value");
				}
				throw new System.Exception("TODO");
			}
		}

		protected override object GetItem(int index)
		{
			// Untyped IList reads go through the typed indexer above.
			return this[index];
		}

		protected override void SetItem(int index, object value)
		{
			this[index] = (DetailData)value;
		}

		#endregion
	}
}
