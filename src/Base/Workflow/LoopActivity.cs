using System;

namespace Kingdee.ERP.HRMS.Base.Workflow
{   
		/// <summary>
		/// LoopActivity  的摘要说明。
		/// </summary>
	public class LoopActivity : Activity
	{
		///新建LoopActivity 新建等同于数据库操作
        public LoopActivity()
        {
        }
		/// <summary> 
		/// 获取该业务实体的类型-LoopActivity。
		/// </summary>
		public override ActivityType Type 
		{		
			get { return ActivityType.Loop; }
		}
	}
}
