/*
 * Holds ReEngage objects in an ArrayList and exposes them through ICollection, plus a typed
 * indexer, Add and Remove. The constructors that take data read only the first column as an ID.
 * Each record is then loaded with its own query through ReEngage(Guid), so an ID with no matching
 * row makes construction throw.
 */
using System;
using System.Collections;
using System.Data;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{   
    public class ReEngageCollection : ICollection
    {   
        ArrayList _arrayList;
        
        public ReEngageCollection(IDataReader datareader)
        {
            if (datareader ==  null)
                throw new ArgumentNullException("datareader");
            
            _arrayList = new ArrayList();
            
            // Column 0 must be a Guid. The reader is closed here, even if a row fails to load.
            try
            {
                while(datareader.Read())
                {
                    Guid ID = datareader.GetGuid(0);
                    Add(new ReEngage(ID));
                }
            }
            finally
            {
                datareader.Close();
            }
        }
        
        public ReEngageCollection()
        {   
            _arrayList = new ArrayList();
        }
        
        public ReEngageCollection(DataTable dataTable)
        {
            if (dataTable ==  null)
                throw new ArgumentNullException("dataTable");
            
            _arrayList = new ArrayList(dataTable.Rows.Count);
             
            for(int index=0; index < dataTable.Rows.Count; index++)
            {
                // The cast requires column 0 to hold a Guid, and a DBNull cell throws
                // InvalidCastException.
                Guid ID = (Guid)dataTable.Rows[index][0];
                Add(new ReEngage(ID));
            }
        }

        #region ICollection Members
        public int Count 
        { 
            get { return _arrayList.Count; } 
        }

        public bool IsSynchronized
        {
            get { return _arrayList.IsSynchronized; }
        }        

        public object SyncRoot
        {
            get { return _arrayList.SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            _arrayList.CopyTo(array, index);
        }
        #endregion

        #region IEnumerable Members
        public IEnumerator GetEnumerator() 
        {
            return _arrayList.GetEnumerator();
        }
        #endregion
        
        public ReEngage this[int index] 
        {
            get 
            {   
                return (ReEngage)_arrayList[index]; 
            }
        }

        public int Add(ReEngage item)
        {
            return _arrayList.Add(item);
        }

        public void RemoveAt(int index)
        {
            _arrayList.RemoveAt(index);
        }

        /// <summary>
        /// ArrayList.Remove matches items by Equals. ReEngage does not override Equals, so only the
        /// same instance is removed.
        /// </summary>
        public void Remove(ReEngage item)
        {
            _arrayList.Remove(item);
        }
    }
}
