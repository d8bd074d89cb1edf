using System;
using System.Collections;
using System.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// Defines a collection of <see cref="VariantInstance"/> objects.
    /// </summary>
    public class VariantInstanceCollection
        : ICollection
    {
        #region Private Fields

        private ArrayList _arrayList;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VariantInstanceCollection"/> class.
        /// </summary>
        public VariantInstanceCollection()
        {
            _arrayList = new ArrayList();
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="VariantInstanceCollection"/> class.
        /// </summary>
        public VariantInstanceCollection(DataTable dataTable, VariantInstanceFactory factory)
        {
            if (dataTable == null)
                throw new ArgumentNullException("dataTable");

            _arrayList = new ArrayList(dataTable.Rows.Count);

            foreach (DataRow dr in dataTable.Rows)
                _arrayList.Add(factory.GetVariantInstance(dr));
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Gets the number of items contained in the <see cref="VariantInstanceCollection"/>. (Inherited)
        /// </summary>
        public int Count
        {
            get
            {
                return _arrayList.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating if access to the <see cref="VariantInstanceCollection"/> is synchronized. (Inherited)
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return _arrayList.IsSynchronized;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize the <see cref="VariantInstanceCollection"/>. (Inherited)
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return _arrayList.SyncRoot;
            }
        }

        /// <summary>
        /// Copies the array list elements to an existing one-dimensional <see cref="System.Array">Array</see>,
        /// starting at the specified array index. (Inherited)
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            _arrayList.CopyTo(array, index);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that can iterate through the <see cref="VariantInstanceCollection"/>.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _arrayList.GetEnumerator();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the <see cref="VariantInstance"/> with the specified index.
        /// </summary>
        public VariantInstance this[int index]
        {
            get
            {
                return (VariantInstance)_arrayList[index];
            }
        }

        #endregion
    }
}
