/*
 * Holds ServiceDataDetail entries as rows of a DataTable whose schema comes from
 * ServiceDataDetailFactory. Typed add, insert, remove and lookup methods pass straight to the
 * EntryCollection base. The indexer builds an item from a row on each read and writes one back
 * into its row through CopyTo.
 */
using System;
using System.Data;
using System.Collections;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.OP;
using Kingdee.ERP.HRMS.OP.BF;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Base;
using Kingdee.ERP.HRMS.HRT;
using Kingdee.ERP.HRMS.SYSMG;
using Kingdee.ERP.HRMS.HRT.BF;
using Kingdee.ERP.HRMS.OP.DA;

namespace Kingdee.ERP.HRMS.Human
{
	public class ServiceDataDetailCollection : EntryCollection, IList
	{
		public ServiceDataDetailCollection()
		{
		}

		public ServiceDataDetailCollection(DataTable data) : base(data)
		{
		}

		protected override void InitDataTable()
		{
			m_data = ServiceDataDetailFactory.Instance.SchemaTable;
		}

		#region IList 成员

		public void Add(ServiceDataDetail item)
		{
			BaseAdd(item);
		}

		public void AddAt(int pos, ServiceDataDetail item)
		{
			BaseInsert(pos, item);
		}

		public bool Contains(ServiceDataDetail value)
		{
			return BaseContains(value);
		}

		public void Remove(ServiceDataDetail value)
		{
			BaseRemove(value);
		}

		public int IndexOf(ServiceDataDetail value)
		{
			return BaseIndexOf(value);
		}

		public ServiceDataDetail this[int index]
		{
			get
			{
				return new ServiceDataDetail(m_data.Rows[index]);
			}
			set
			{
				// Null is refused with ArgumentException, so a row is never cleared through the
				// indexer.
				if (value == null)
				{
					throw new ArgumentException("value");
				}
				value.CopyTo(m_data.Rows[index]);
			}
		}

		#endregion

		#region 重载 成员

		protected override object GetItem(int index)
		{
			return this[index];
		}

		protected override void SetItem(int index, object value)
		{
			// Untyped writes from the base class are cast here, so a value of another type throws
			// InvalidCastException.
			this[index] = (ServiceDataDetail)value;
		}

		#endregion

	}
}
