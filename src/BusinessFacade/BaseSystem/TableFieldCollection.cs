using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.BusinessFacade.BaseSystem
{
	/// <summary>The fields of a dictionary table, in the order the dictionary lists them.</summary>
	public class TableFieldCollection : System.Collections.IEnumerable
	{
		private readonly ArrayList m_fields = new ArrayList();

		internal void Add(TableField field)
		{
			m_fields.Add(field);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_fields.GetEnumerator();
		}
	}
}
