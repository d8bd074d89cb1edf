/*
 * Keeps one shared registry of business-information handlers, each known by an integer Index, and
 * finds the handler for an index when an approved request has to be acted on. The first read of
 * Instance builds the registry and registers every built-in handler in a fixed order. Register
 * refuses a second handler whose Index is already present, so a clash among the built-ins would
 * make that first read throw ArgumentException. GetBizInfoHandler searches the list, and List
 * returns a read-only view, so Register is the only way to add entries.
 */
using System;
using System.Collections;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	#region 业务信息处理器管理
	/// <summary>
	/// 业务信息处理器管理
	/// </summary>
	public class BizInfoHandlerManager
	{
		#region 单件
		private static BizInfoHandlerManager instance = null;
		private static readonly object syncRoot = new object();
		private BizInfoHandlerManager(){}

		/// <summary>
		/// 获得唯一实例
		/// </summary>
		public static BizInfoHandlerManager Instance
		{
			get
            {
                // Built on first access; every later read returns the same object with the same
                // handlers.
                lock (syncRoot)
                {
                if (instance == null)
                {
                    instance = new BizInfoHandlerManager();
                    instance.Register(new NullHandler());           //无业务信息处理器
					instance.Register(new VocationHandler());       //休假业务信息处理器
					instance.Register(new EmployInDueHandler());	//录用处理器来处理用工
					instance.Register(new DimissionHandler());		//辞退
					instance.Register(new RedeployHandler());		//调配
					instance.Register(new FireHandler());			//解雇
					instance.Register(new RetireHandler());			//退休
					instance.Register(new VocationConfirmHandler());//休假确认
					instance.Register(new InToUnHandler());			//在岗转离岗
					instance.Register(new UnToInHandler());			//停职转在岗
					instance.Register(new TransferOutHandler());	//转出
					instance.Register(new TransferInHandler());		//转入

                    instance.Register(new InDutyHandler());			//复职申请单据转换为复职单据
                    instance.Register(new ReEngageHandler());		//离退休申请单据转换为离退休单据
                    instance.Register(new RankChangeHandler());		//岗级异动申请单据转换为岗级异动单据
                    instance.Register(new RecEmploymentHandler());	//员工聘用归档业务信息处理器
                }
                }
				return instance;
			}			
		}

		#endregion

		#region 属性

		/// <summary>
		/// 映射列表
		/// </summary>
		private ArrayList handlerMapping = new ArrayList();

        #endregion

        #region 对外提供的方法
        /// <summary>
		/// 获得对应于某消息类型的消息处理器。
		/// </summary>
        /// <param name="index">业务信息执行器标识。</param>
		/// <returns>返回消息处理器，如果不存在返回 null。</returns>
		public IBizInfoHandler GetBizInfoHandler(int index)
		{
			// Get the mapping
			foreach(IBizInfoHandler mapping in handlerMapping)
			{
				// Register keeps indexes unique, so the first match is the only one; an unknown
				// index gives null, not an exception.
				if(mapping.Index == index)
				{
					return mapping;
				}
			}

			// Not found
			return null;
		}

		/// <summary>
		/// 获得所有映射的列表。
		/// </summary>
		/// <returns>返回映射的列表。</returns>
		public ArrayList List()
		{
			// The wrapper sits over the live list, so handlers registered later show through it,
			// but callers can't add or remove through it.
			return ArrayList.ReadOnly(handlerMapping);
		}

        /// <summary>
		/// 注册一个消息处理器
		/// </summary>
        /// <param name="handler">消息处理器。</param>
		public void Register(IBizInfoHandler handler)
		{
			// 查找是否存在索引值相同的
			foreach(IBizInfoHandler mapping in handlerMapping)
			{
				// The check runs before the Add below, so a duplicate index throws and the list
				// stays as it was.
				if (mapping.Index == handler.Index)
				{					
                    throw new ArgumentException(
                        HRResource.GetResource("业务信息处理器的索引不能重复！", "009004025622")
                        );
				}
			}
            handlerMapping.Add(handler);
		}

		#endregion
	}
    #endregion
}
