using System.Web;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;
	using Kingdee.ERP.HRMS.Human;
    using Kingdee.Erp.Base.Workflow.Model;

	/// <summary>
	/// 业务数据处理类接口
	/// </summary>
	public interface IBizInfoHandler
	{
		/// <summary>
		/// 创建一个类型的新实例
		/// </summary>
		IBizInfoHandler NewInstance { get; }

		/// <summary>
		/// 索引, 也是流程应用的值
		/// </summary>
		int Index { get; }
		/// <summary>
		/// 名称
		/// </summary>
		string Name { get; }

        /// <summary>
        /// 返回要操作业务对象的表名
        /// </summary>
        string TableName { get; }

		/// <summary>
		/// 参与者名称
		/// </summary>
		string EmployeeName { get; }
		/// <summary>
		/// 参与者所在部门名称
		/// </summary>
		string EmployeeUnitName { get; }
		/// <summary>
		/// 参与者的职务
		/// </summary>
		string EmployeePositionName { get; }

		/// <summary>
		/// 保存相应业务数据
		/// </summary>
        void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId);


		/// <summary>
		/// 设置启动用户
		/// </summary>
		void Handle(ProcessInstance processIns, IProcessData data);

		void Handle(ProcessInstance processIns, IProcessData data, Guid pId);

		void Handle(ProcessInstance processIns, IProcessData data, string userAccount);

		/// <summary>
		/// 终止流程后的事件处理
		/// </summary>
		void HandleOnTerminate(ProcessInstance processIns, IProcessData data);

		/// <summary>
		/// 不同意后的事件处理
		/// </summary>
		void HandleOnNoPass(ProcessInstance processIns, IProcessData data);

        /// <summary>
        /// 定义关键数据，适用于业务数据
        /// </summary>
		void DefineKeyData(Process process, Service service);
        void DefineKeyData(Kingdee.Erp.Base.Workflow.Model.Process process, Service service);
        void DefineKeyData(string processId, Service service);

        /// <summary>
        /// 定义关键数据
        /// </summary>
        void DefineKeyData(string processId, Service service,string connInfo,string lanType);
		
        /// <summary>
        /// 检查是否需要关键数据
        /// </summary>
        bool IsNeededKeyData(Process process, ProcessFormKeyData keyData);

        /// <summary>
        /// 无流程的情况下判断关键数据是否制定
        /// </summary>
        bool IsNeededKeyData(ProcessFormKeyData keyData);

        void DoAfterProcessInsCreated(ProcessInstance processIns);
		
        Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User GetBizObject(ProcessInstance processIns);
		/// <summary>
		/// 创建流程之前
		/// </summary>
		bool CheckBeforeProcessInsCreated(Process process, IProcessData data, out string message);
        bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message);
		/// <summary>
		/// 业务逻辑自动机执行之前的检依业务数据
		/// </summary>
		bool CheckBeforeActivityInsTrans(ProcessInstance processIns, ActivityInstance from, IProcessData data, out string message);

		/// <summary>
		/// 设置参与者
		/// </summary>
		void SetStartActivityInsActors(ActivityInstance activityIns, IProcessData data);
		/// <summary>
		/// 按用户设置参与者
		/// </summary>
		void SetStartActivityInsActors(ActivityInstance activityIns, IProcessData data, string userAccount);

		void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from);

		/// <summary>
		/// 流程结束后需要的处理
		/// </summary>
		void DoAfterProcessComplate(ProcessInstance processIns);
		void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from);
		/// <summary>
		/// 保存操作人
		/// </summary>
        void SaveUserField(System.Guid pId,System.Guid processId, IProcessData data);
		/// <summary>
		/// 保存更相关的人员的信息
		/// </summary>
        void SaveRefEmpInfo(System.Guid empId, System.Guid processId, System.Guid procInstId, IProcessData data);
        /// <summary>
        /// 设置流程管理单位
        /// </summary>
        void SetWorkflowManageUnit(Guid processID, Guid em_id, Guid unitID);
        /// <summary>
        /// 设置离岗管理单位
        /// </summary>
        void SetOutOfPositionManageUnit(Guid em_id, Guid unitID, OutOfPositionType strOutOfPositionType,Guid processid);

		/// <summary>
		/// 获取当前处理人信息
		/// </summary>
		void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition);

        /// <summary>
        /// 获取流程发起人
        /// </summary>
        Guid GetProcessEmpID(Guid processID, IProcessData data);

        /// <summary>
        /// 删除业务数据
        /// </summary>
        void DeleteBusinissData(Guid id);
        
        /// <summary>
        /// 根据tableName及业务ID删除业务数据
        /// </summary>
        void DeleteBusinissData(string tableName,Guid id);

        void UpdateBusinissData(ProcessInstance processIns, IProcessData data);

        /// <summary>
        /// 业务数据是否存在
        /// </summary>
        bool IsExistBusinissDataById(Guid id);

        /// <summary>
        /// 操作验证
        /// </summary>
        bool DoCheckData(Guid processId, IProcessData data, out string message);
	}
}
