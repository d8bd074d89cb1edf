using System;
using System.Collections;
using System.Data;

namespace Kingdee.ERP.HRMS.Common
{
    public abstract class EntryCollection : System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        protected System.Data.DataTable m_data;
        protected EntryCollection() { throw new NotImplementedException(); }
        protected EntryCollection(System.Data.DataTable data) { throw new NotImplementedException(); }
        protected abstract void InitDataTable();
        protected abstract object GetItem(int index);
        protected abstract void SetItem(int index, object value);
        protected void BaseAdd(object item) { throw new NotImplementedException(); }
        protected void BaseInsert(int pos, object item) { throw new NotImplementedException(); }
        protected bool BaseContains(object value) { throw new NotImplementedException(); }
        protected void BaseRemove(object value) { throw new NotImplementedException(); }
        protected int BaseIndexOf(object value) { throw new NotImplementedException(); }
        public object this[int index] { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public int Count { get { throw new NotImplementedException(); } }
        public void Clear() { throw new NotImplementedException(); }
        public void RemoveAt(int index) { throw new NotImplementedException(); }
        public System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
        int System.Collections.IList.Add(object value) { throw new NotImplementedException(); }
        bool System.Collections.IList.Contains(object value) { throw new NotImplementedException(); }
        int System.Collections.IList.IndexOf(object value) { throw new NotImplementedException(); }
        void System.Collections.IList.Insert(int index, object value) { throw new NotImplementedException(); }
        void System.Collections.IList.Remove(object value) { throw new NotImplementedException(); }
        bool System.Collections.IList.IsFixedSize { get { throw new NotImplementedException(); } }
        bool System.Collections.IList.IsReadOnly { get { throw new NotImplementedException(); } }
        void System.Collections.ICollection.CopyTo(System.Array array, int index) { throw new NotImplementedException(); }
        bool System.Collections.ICollection.IsSynchronized { get { throw new NotImplementedException(); } }
        object System.Collections.ICollection.SyncRoot { get { throw new NotImplementedException(); } }
    }
}
