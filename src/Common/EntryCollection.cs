using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Kingdee.ERP.HRMS.Common
{
	/// <summary>
	/// Base of the typed entity collections. The entities live as rows of <see cref="m_data"/>:
	/// a subclass turns a row into an entity in <see cref="GetItem"/> and writes one back in
	/// <see cref="SetItem"/>. Adding writes an entity into a new row through its public
	/// CopyTo(DataRow). Entities are found by ID, so a fresh object with the same ID as a stored
	/// one counts as that one: the ID is <see cref="IEntry.ID"/>, or else the entity's public Guid
	/// property ID or Id, and it is compared with the row's id column (Id, ID or id in any case,
	/// else a one-column primary key).
	/// </summary>
	public abstract class EntryCollection : IList, ICollection, IEnumerable
	{
		protected DataTable m_data;

		/// <summary>An empty collection; the subclass's InitDataTable supplies the table.</summary>
		protected EntryCollection()
		{
			InitDataTable();
		}

		/// <summary>A collection over the rows of an existing table (InitDataTable is not called).</summary>
		protected EntryCollection(DataTable data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			m_data = data;
		}

		protected abstract void InitDataTable();

		protected abstract object GetItem(int index);

		protected abstract void SetItem(int index, object value);

		protected void BaseAdd(object item)
		{
			m_data.Rows.Add(NewRowOf(item));
		}

		protected void BaseInsert(int pos, object item)
		{
			if (pos < 0 || pos > Count)
			{
				throw new ArgumentOutOfRangeException("pos");
			}
			m_data.Rows.InsertAt(NewRowOf(item), pos);
		}

		protected bool BaseContains(object value)
		{
			return BaseIndexOf(value) >= 0;
		}

		/// <summary>Removes the first row with the value's ID; nothing happens when there is none.</summary>
		protected void BaseRemove(object value)
		{
			int index = BaseIndexOf(value);
			if (index >= 0)
			{
				m_data.Rows.RemoveAt(index);
			}
		}

		/// <summary>Index of the first row with the value's ID, or -1 (also for null or an object without an ID).</summary>
		protected int BaseIndexOf(object value)
		{
			Guid id;
			if (value == null || !TryGetItemId(value, out id))
			{
				return -1;
			}

			DataColumn idColumn = FindIdColumn();
			if (idColumn == null)
			{
				throw new InvalidOperationException("The collection's table has no id column (Id), so its entries cannot be found by ID.");
			}

			for (int i = 0; i < m_data.Rows.Count; i++)
			{
				DataRow row = m_data.Rows[i];
				if (row.RowState == DataRowState.Deleted)
				{
					continue;
				}
				Guid rowId;
				if (TryGetGuid(row[idColumn], out rowId) && rowId == id)
				{
					return i;
				}
			}
			return -1;
		}

		public object this[int index]
		{
			get
			{
				CheckIndex(index);
				return GetItem(index);
			}
			set
			{
				CheckIndex(index);
				SetItem(index, value);
			}
		}

		public int Count
		{
			get { return m_data.Rows.Count; }
		}

		public void Clear()
		{
			m_data.Rows.Clear();
		}

		public void RemoveAt(int index)
		{
			CheckIndex(index);
			m_data.Rows.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return GetItem(i);
			}
		}

		#region IList, ICollection

		int IList.Add(object value)
		{
			BaseAdd(value);
			return Count - 1;
		}

		bool IList.Contains(object value)
		{
			return BaseContains(value);
		}

		int IList.IndexOf(object value)
		{
			return BaseIndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			BaseInsert(index, value);
		}

		void IList.Remove(object value)
		{
			BaseRemove(value);
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0 || index + Count > array.Length)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			for (int i = 0; i < Count; i++)
			{
				array.SetValue(GetItem(i), index + i);
			}
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		#endregion

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
		}

		/// <summary>
		/// A new, not yet added row of m_data filled by the item's public CopyTo(DataRow). If CopyTo
		/// throws, its exception is rethrown and the table is unchanged.
		/// </summary>
		private DataRow NewRowOf(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			MethodInfo copyTo = item.GetType().GetMethod("CopyTo", BindingFlags.Public | BindingFlags.Instance, null, new Type[] { typeof(DataRow) }, null);
			if (copyTo == null)
			{
				throw new NotSupportedException(item.GetType().FullName + " has no public CopyTo(DataRow), so it cannot be written into the collection's table.");
			}

			DataRow row = m_data.NewRow();
			try
			{
				copyTo.Invoke(item, new object[] { row });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			return row;
		}

		private static bool TryGetItemId(object item, out Guid id)
		{
			IEntry entry = item as IEntry;
			if (entry != null)
			{
				id = entry.ID;
				return true;
			}

			foreach (string name in new string[] { "ID", "Id" })
			{
				PropertyInfo property = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance, null, typeof(Guid), Type.EmptyTypes, null);
				if (property != null && property.CanRead)
				{
					id = (Guid)property.GetValue(item, null);
					return true;
				}
			}
			id = Guid.Empty;
			return false;
		}

		private DataColumn FindIdColumn()
		{
			DataColumnCollection columns = m_data.Columns;
			foreach (string name in new string[] { "Id", "ID" })
			{
				foreach (DataColumn column in columns)
				{
					if (column.ColumnName == name)
					{
						return column;
					}
				}
			}
			foreach (DataColumn column in columns)
			{
				if (string.Equals(column.ColumnName, "id", StringComparison.OrdinalIgnoreCase))
				{
					return column;
				}
			}
			if (m_data.PrimaryKey.Length == 1)
			{
				return m_data.PrimaryKey[0];
			}
			return null;
		}

		/// <summary>Reads a cell as a Guid: a Guid, its text, or its 16 bytes.</summary>
		private static bool TryGetGuid(object value, out Guid id)
		{
			if (value is Guid)
			{
				id = (Guid)value;
				return true;
			}
			string text = value as string;
			if (text != null)
			{
				return Guid.TryParse(text.Trim(), out id);
			}
			byte[] bytes = value as byte[];
			if (bytes != null && bytes.Length == 16)
			{
				id = new Guid(bytes);
				return true;
			}
			id = Guid.Empty;
			return false;
		}
	}
}
