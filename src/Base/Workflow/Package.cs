using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 工作流程包。
	/// </summary>
	public class Package : IEntry
	{
		
		#region 简单消息属性
		///<summary>
		///OriginalId
		///</summary>

		public Guid Id;

        ///<summary>
		///名称
		///</summary>

		public string Name;

		///<summary>
		///备注
		///</summary>

		public string Description;

		#endregion

		#region 构造函数

		public Package()
		{

		}

		public Package(DataRow dataRow) : this()
		{
			#region 填充字段
			Kingdee.ERP.HRMS.Data.DbUtils.GetValue(dataRow,"Id", out Id);

			Kingdee.ERP.HRMS.Data.DbUtils.GetValue(dataRow,"Name", out Name); 
			Kingdee.ERP.HRMS.Data.DbUtils.GetValue(dataRow,"Description", out Description);
			#endregion

		}

		#endregion

		#region IEntry 成员
        Guid IEntry.ID { get { return Id; } }
        public void CopyTo(DataRow dataRow)
		{
			dataRow["Id"] = Id;

			dataRow["Name"] = Name;
			dataRow["Description"] = Description;
			 
		}

		#endregion
		
		#region 其他方法
		/// <summary>
		/// 获取名字为 name 的 Process，创建最新版本。
		/// </summary>
		public Process GetProcess(string name)
		{
			return ProcessFactory.Instance.GetProcess(this, name);
		}

		/// <summary>
		/// 获取名字为 name，版本为 version 的 Process 。若version 为0，则获取最新版本；否则，获取该版本。
		/// </summary>
		public Process GetProcess(string name, int version)
		{
			return ProcessFactory.Instance.GetProcess(this, name, version);
		}

		/// <summary>
		/// 清除无引用的 Process。
		/// </summary>
		public void Clear()
		{
			ProcessFactory.Instance.DropProcess(this);
		}

		/// <summary>
		/// 获取该 Package 的 Process 列表。
		/// </summary>
		public ProcessCollection GetProcessList()
		{
			return ProcessFactory.Instance.GetProcessList(this);
		}

		#endregion
	}
}
