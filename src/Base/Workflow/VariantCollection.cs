/*
 * Read-only collection of workflow variables over an ArrayList. The table constructor turns each
 * row into a variable through the given factory, in row order, and rejects a null table. The
 * default constructor gives an empty collection, and no member adds or removes items later.
 */
using System;
using System.Collections;
using System.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class VariantCollection : ICollection
	{
		private ArrayList _arrayList;
		public VariantCollection()
		{
			_arrayList = new ArrayList();
		}
		public VariantCollection(DataTable dataTable,VariantFactory varaintFactory)
		{
			if(dataTable == null) 
			{
				throw new ArgumentNullException("dataTable");
			}
			// The list is pre-sized to the row count; an empty table gives an empty collection.
			_arrayList = new ArrayList(dataTable.Rows.Count);
			foreach(DataRow dataRow in dataTable.Rows)
			{
				// Whatever the factory returns for a row, null included, is stored unchanged.
				_arrayList.Add(varaintFactory.GetVariant(dataRow));
			}
		}
		public int Count
		{
			get
			{
				return _arrayList.Count;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return _arrayList.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return _arrayList.SyncRoot;
			}
		}
		public void CopyTo(Array array, int index)
		{
			_arrayList.CopyTo(array,index);
		}
		public IEnumerator GetEnumerator()
		{
			return _arrayList.GetEnumerator();
		}
	}
}
