/*
 * Holds ProcessCategory objects in a private ArrayList, built either empty or with one item per
 * row of a DataTable. The collection allows read access by index and enumeration, and Data turns
 * the items back into a table shaped by ProcessCategoryFactory's schema.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessCategoryCollection : ICollection
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProcessCategoryCollection()
        {
            _arrayList = new ArrayList();
        }

        /// <summary>
        /// 返回一个DataTable
        /// </summary>
        public DataTable Data
        {
            get
            {
                // Each item is copied into a new row of the factory's schema table, so the result
                // holds one row per item in collection order.
                DataTable dt = Kingdee.ERP.HRMS.Base.Workflow.ProcessCategoryFactory.SchemaTable;
                for (int i = 0; i < this.Count; i++)
                {
                    DataRow dr;
                    dr = dt.NewRow();
                    this[i].CopyTo(dr);
                    dt.Rows.Add(dr);
                }
                return dt;
            }
        }

        public ProcessCategoryCollection(DataTable dataTable)
        {
            if (dataTable == null)
            {
                // A null table is rejected up front, and an empty one gives an empty collection.
                throw new ArgumentNullException("dataTable");
            }

            // Capacity is preset to the row count, which avoids regrowth while rows are converted.
            _arrayList = new ArrayList(dataTable.Rows.Count);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                _arrayList.Add(new ProcessCategory(dataRow));
            }
        }
        #endregion

        #region ICollection 成员

        /// <summary>
        /// 元素个数
        /// </summary>
        public int Count
        {
            get { return _arrayList.Count; }
        }

        /// <summary>
        /// 是否同步访问(线程安全)
        /// </summary>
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

        #region IEnumerable 成员

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _arrayList.GetEnumerator();
        }

        #endregion

        #region 实现集合属性
        private ArrayList _arrayList;
        public ProcessCategory this[int index]
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count-1. The cast
            // relies on the constructors adding only ProcessCategory items.
            get { return (ProcessCategory)_arrayList[index]; }
        }
        #endregion
    }
}
