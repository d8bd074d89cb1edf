/*
 * Presents the rows of a caller-supplied DataTable as a typed list of MainData. Every list
 * operation is handed to the EntryCollection base helpers, and reads wrap a table row on demand.
 * The only constructor takes an existing table, so the collection's rows always come from the
 * caller rather than from a schema built here.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Appraise
{
    /// <summary>
    /// 主数据集合
    /// </summary>
    public class MainDataCollection : EntryCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
    {
        public MainDataCollection(DataTable data) : base(data)
        {
        }

        protected override void InitDataTable()
        {
            throw new Exception("Not supported.");
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="item"></param>
        public void Add(MainData item)
        {
            // Typed members such as this one only narrow the argument type; lookup, insertion and
            // removal follow the base helpers' rules.
            base.BaseAdd(item);
        }

        /// <summary>
        /// 在指定位置插入
        /// </summary>
        /// <param name="pos">插入的位置</param>
        /// <param name="item"></param>
        public void AddAt(int pos, MainData item)
        {
            base.BaseInsert(pos, item);
        }

        /// <summary>
        /// 是否包含指定单据
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(MainData value)
        {
            return base.BaseContains(value);
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="value"></param>
        public void Remove(MainData value)
        {
            base.BaseRemove(value);
        }

        /// <summary>
        /// 获取索引值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(MainData value)
        {
            return base.BaseIndexOf(value);
        }

        /// <summary>
        /// 索引器
        /// </summary>
        public new MainData this[int index]
        {
            // Each read builds a fresh MainData around the row at that position, so an index
            // outside 0 to Rows.Count-1 fails with the DataRowCollection's
            // IndexOutOfRangeException.
            get
            {
                return new MainData(m_data.Rows[index]);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                throw new Exception("TODO");
            }
        }

        /// <summary>
        /// Routes the base class's untyped list access through the typed indexer above, so both
        /// paths return the same kind of wrapper.
        /// </summary>
        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            this[index] = (MainData)value;
        }
    }
}
