/*
 * Declares a source of referenced system data for form items. It gives its name in three language
 * forms and an index that identifies it, and can create a new instance of itself. For a form item
 * and form data, it can look up the referenced data and its display name, and set up a web
 * control, either read-only or editable.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;
	using System.Web.UI;

	using Kingdee.ERP.HRMS.Human;
	using Kingdee.ERP.HRMS.Form;

    /// <summary>
    /// 系统数据参照
    /// </summary>
    public interface ISystemDataRef
    {
        #region IRefer接口
        /// <summary>
        /// 名称，由数据库读取获得
        /// </summary>
        string Name { get; }

        string Name_CHT { get; }

        string Name_EN { get; }

        ISystemDataRef NewInstance { get; }

        object GetRefData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data);
        string GetRefDataName(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data);
        /// <summary>
		/// 索引，由数据库读取获得，此索引要跟数据库（ERP.dbo.hrms_process_data_ref）相一致，
		/// 主要用于当前类的唯一识别
		/// </summary>
		int Index { get; }

		/// <summary>
		/// 创建处理控件
		/// ( 根据此函数文档说，该函数可以改变item ... 但暂时默认item的值是与数据库数据唯一
		/// 存在，故未对对item属性任何做任何改动 )
		/// </summary>
        void ProcessControl(Control control, FormItem item, ProcessFormData data,bool readOnly);


        #endregion
        
        
    }

}
