/*
 * Stores TransitionCondition entries as rows of the base EntryCollection's DataTable, taking the
 * initial schema from TransitionConditionFactory. Add, insert, search and removal pass straight to
 * the base, while the indexer maps each row to and from a TransitionCondition.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Base.Workflow;

using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class TransitionConditionCollection :  EntryCollection,IList, ICollection, IEnumerable
	{
		public TransitionConditionCollection()
		{
		}

		public TransitionConditionCollection(DataTable data) : base(data)
		{
		}

		protected override void InitDataTable()
		{
			this.m_data = TransitionConditionFactory.Instance.SchemaTable;
		}

		public void Add(TransitionCondition item)
		{
			base.BaseAdd(item);
		}

		public void AddAt(int pos, TransitionCondition item)
		{
			base.BaseInsert(pos, item);
		}

		public bool Contains(TransitionCondition value)
		{
			return base.BaseContains(value);
		}

		public void Remove(TransitionCondition value)
		{
			base.BaseRemove(value);
		}

		public int IndexOf(TransitionCondition value)
		{
			return base.BaseIndexOf(value);
		}

		public TransitionCondition this[int index]
		{
			get
			{
				return new TransitionCondition(this.m_data.Rows[index]);
			}
			set
			{
				if (value == null)
				{
					// A null assignment throws ArgumentException before any row is touched.
					throw new ArgumentException("value");
				}
				value.CopyTo(this.m_data.Rows[index]);
			}
		}
		protected override object GetItem(int index)
		{
			return this[index];
		}
		/// <summary>
		/// Untyped writes go through the indexer, and a value that is not a TransitionCondition
		/// throws InvalidCastException at the cast.
		/// </summary>
		protected override void SetItem(int index, object value)
		{
			this[index] = (TransitionCondition)value;
		}
	}
}
