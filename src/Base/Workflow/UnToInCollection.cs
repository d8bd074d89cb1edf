/*
 * Holds UnToIn objects in an untyped ArrayList and exposes them through ICollection plus a typed
 * indexer, Add and Remove. It can start empty, or be filled from a data reader or a DataTable. In
 * both filled cases the first column supplies an ID, and each item is loaded with the UnToIn(Guid)
 * constructor, which costs one query per row.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	public class UnToInCollection : ICollection
	{
        private ArrayList _arrayList = null;
        /// <summary>
        /// The reader's first column must be a Guid. The finally block closes the reader even when
        /// GetGuid or an item load throws partway through, leaving the collection partly filled.
        /// </summary>
        public UnToInCollection(IDataReader datareader)
        {
            if (datareader == null)
            {
                throw new ArgumentNullException("datareader");
            }
            _arrayList = new ArrayList();
            try
            {
                while (datareader.Read())
                {
                    Guid ID = datareader.GetGuid(0);
                    Add(new UnToIn(ID));
                }
            }
            finally
            {
                datareader.Close();
            }
        }

        public UnToInCollection()
        {
            _arrayList = new ArrayList();
        }

        public UnToInCollection(DataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException("dataTable");
            }
            
            // The list is sized to the row count up front, since exactly one item is added per
            // row.
            _arrayList = new ArrayList(dataTable.Rows.Count);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // The cast throws InvalidCastException if the first column is DBNull or not a
                // Guid, and UnToIn(Guid) throws if no entity matches the ID.
                Guid ID = (Guid)dataTable.Rows[i][0];
                Add(new UnToIn(ID));
            }
        }

        #region ICollection 成员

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
            _arrayList.CopyTo(array, index);
        }

        /// <summary>
        /// The enumerator yields object, so each item must be cast to UnToIn.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _arrayList.GetEnumerator();
        }

        public UnToIn this[int index]
        {
            get
            {
                return (UnToIn)_arrayList[index];
            }
        }

        public int Add(UnToIn item)
        {
            return _arrayList.Add(item);
        }

        public void RemoveAt(int index)
        {
            _arrayList.RemoveAt(index);
        }

        /// <summary>
        /// UnToIn does not override Equals, so Remove matches by reference and removes only the
        /// exact instance passed in.
        /// </summary>
        public void Remove(UnToIn item)
        {
            _arrayList.Remove(item);
        }
        #endregion
    }
}
