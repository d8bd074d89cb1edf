/*
 * Exposes the rows of a DataTable as Score items. Typed add, insert, contains, remove and index-of
 * calls go to the EntryCollection base helpers, and the indexer converts between rows and Score
 * objects.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Base;

namespace Kingdee.ERP.HRMS.Appraise
{
	/// <summary>
	/// Represents a collection of scores.
	/// </summary>
	public class ScoreCollection : EntryCollection,IList,ICollection,IEnumerable
	{
		public ScoreCollection(DataTable data) : base(data){}
	
		/// <summary>
		/// Throws rather than building a table, so the rows come only from the DataTable passed to
		/// the constructor.
		/// </summary>
		protected override void InitDataTable()
		{
			throw new System.Exception("Not supported.");
		}

		public void Add(Score item)
		{
			this.BaseAdd(item);
		}
        
		public void AddAt(int pos,Score item)
		{
			this.BaseInsert(pos,item);
		}

		public bool Contains(Score value)
		{
			return base.BaseContains(value);
		}
	
		public void Remove(Score value)
		{
			this.BaseRemove(value);
		}
	
		public int IndexOf(Score value)
		{
			return this.BaseIndexOf(value);
		}

		/// <summary>
		/// Get wraps the row in a new Score on every call. Set rejects null and copies the Score
		/// into the existing row, so assigning never changes the row count.
		/// </summary>
		public new Score this[int index]
		{
			get
			{
				return new Score(m_data.Rows[index]);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentException("value");
				}
				value.CopyTo(m_data.Rows[index]);
			}
		}

		protected override object GetItem(int index)
		{
			return this[index];
		}

		protected override void SetItem(int index, object value)
		{
			this[index] = (Score)value;
		}
	}
}
