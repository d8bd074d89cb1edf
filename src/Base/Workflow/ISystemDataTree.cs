namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;
	using Kingdee.ERP.HRMS.Human;
	using Kingdee.ERP.HRMS.Form;
    using System.Web.UI;

	/// <summary>
	/// 系统数据树
	/// </summary>
	public interface ISystemDataTree
	{
		#region IRefer接口
		/// <summary>
		/// 名称
		/// </summary>
		string Name	{ get;}

        string Name_CHT { get; }

        string Name_EN { get; }

		ISystemDataTree NewInstance	{ get;}

		/// <summary>
		/// 索引
		/// </summary>
		int Index{ get;}

		/// <summary>
		/// 当前树JavaScript加载函数名，由开发者定义，并在初始前由JHRMS由方法
		/// SelectTreeManager.Instance.AddToAppService()将此JavaScript内容添加到html头中
		/// </summary>
		string JavaScriptName { get;}
		/// <summary>
		/// 当前树JavaScript加载函数体，由开发者定义，参数由开发者动态生成
		/// 如OrganizationNumberTree： function OrganizationNumberTree(CMP$kdgd_1$DataForm$ProcessFormKeyData$kfOrganizationalUnitKeyData, CMP$kdgd_1$DataForm$ProcessFormKeyData$kfOrganizationalUnitKeyData$dataFieldID, CMP$kdgd_1$DataForm$ProcessFormKeyData$kfOrganizationalUnitKeyData$dataFieldName){return {width: 400,height:400};}
		/// </summary>
		string GetJavaScriptBody(params string[] rangeCode);

		
		/// <summary>
		/// 获取指定树的URL
		/// </summary>
		string SelectTreeURL { get;}

		string PermissionID {get;set;}
		string RightCode {get;set;}
		bool IsStarter{get;set;}
		Guid ProcessID{get;set;}
		Guid PositionID{get;set;}
		Guid EmpID{get;set;}

		/// <summary>
		/// 创建处理控件
		/// ( 根据此函数文档说，该函数可以改变item ... 但暂时默认item的值是与数据库数据唯一
		/// 存在，故未对对item属性任何做任何改动 )
		/// </summary>
        void ProcessControl(Control control, FormItem item, ProcessFormData data,bool isAllowEdit);
		#endregion
	}	
}
