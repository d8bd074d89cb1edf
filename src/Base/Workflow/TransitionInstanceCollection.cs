/*
 * Typed list of transition instances, kept as rows of a DataTable whose schema comes from
 * TransitionInstanceFactory. Each typed member forwards to the base collection.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Common;

namespace  Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// TransitionInstanceCollection 的摘要说明。
	/// </summary>
	public class TransitionInstanceCollection: EntryCollection, IList, ICollection, IEnumerable
	{
		public TransitionInstanceCollection()
		{
			
		}

		public  TransitionInstanceCollection(DataTable data) : base(data)
		{
		}

		protected override void InitDataTable()
		{
			m_data = TransitionInstanceFactory.Instance.SchemaTable;
		}

		public void Add(TransitionInstance item)
		{
			base.BaseAdd(item);
		}

		public void AddAt(int pos,TransitionInstance item)
		{
			base.BaseInsert(pos,item);
		}

		public bool Contains(TransitionInstance value)
		{
			return base.BaseContains(value);
		}

		public void Remove(TransitionInstance value)
		{
			base.BaseRemove(value);
		}

		public int IndexOf(TransitionInstance value)
		{
			return base.BaseIndexOf(value);
		}

		public  TransitionInstance this[int index]
		{
			get
			{
				// Each read wraps the row in a new TransitionInstance, so two reads of one index
				// give different objects over the same row.
				return new TransitionInstance(m_data.Rows[index]);
			}
			set 
			{
				if (value == null)
					throw new ArgumentException("value");

				// Writing copies the value's fields into the existing row; the object itself is
				// not stored.
				value.CopyTo(m_data.Rows[index]);
			} 
		} 

		protected override object GetItem(int index)
		{
			return this[index];			
		}

		protected override void SetItem(int index, object value)
		{
			// Untyped IList writes arrive here, and a value of another type throws
			// InvalidCastException.
			this[index] = (TransitionInstance) value;
		}

	}
}
