/*
 * Presents the rows of a DataTable as a typed list of ServiceData, handing list operations to the
 * EntryCollection base helpers. InitDataTable takes its table from ServiceDataFactory's schema
 * table, while the second constructor wraps a caller's table. Reads wrap a row on demand, and
 * writes push a ServiceData's values back into an existing row.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Human
{
    #region 集合类，对应BizHRActionDataEntry
    /// <summary>
    /// 功能单集合
    /// </summary>
    public class ServiceDataCollection : EntryCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// 构造函数（默认）
        /// </summary>
        public ServiceDataCollection() : base()
        {
        }

        /// <summary>
        /// 构造函数（包含数据）
        /// </summary>
        public ServiceDataCollection(DataTable data) : base(data)
        {
        }

        /// <summary>
        /// 初始化表
        /// </summary>
        protected override void InitDataTable()
        {
            m_data = ServiceDataFactory.Instance.SchemaTable;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="item"></param>
        public void Add(ServiceData item)
        {
            base.BaseAdd(item);
        }

        /// <summary>
        /// 在指定位置插入
        /// </summary>
        /// <param name="pos">插入的位置</param>
        /// <param name="item"></param>
        public void AddAt(int pos, ServiceData item)
        {
            base.BaseInsert(pos, item);
        }

        /// <summary>
        /// 是否包含指定单据
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(ServiceData value)
        {
            return base.BaseContains(value);
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="value"></param>
        public void Remove(ServiceData value)
        {
            base.BaseRemove(value);
        }

        /// <summary>
        /// 获取索引值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(ServiceData value)
        {
            return base.BaseIndexOf(value);
        }

        /// <summary>
        /// 索引器
        /// </summary>
        public new ServiceData this[int index]
        {
            get
            {
                // Each read wraps the row at that position in a new ServiceData; an index out of
                // range fails in the DataRowCollection indexer.
                return new ServiceData(m_data.Rows[index]);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                // Writes into the row already at this index through the item's CopyTo, so no row
                // is added or moved and the table's row count does not change.
                value.CopyTo(m_data.Rows[index]);
            }
        }

        protected override object GetItem(int index)
        {
            return this[index];
        }

        /// <summary>
        /// An argument that is not a ServiceData fails the cast with InvalidCastException, while
        /// null passes the cast and is rejected by the indexer's ArgumentException.
        /// </summary>
        protected override void SetItem(int index, object value)
        {
            this[index] = (ServiceData)value;
        }
    }
    #endregion
}
