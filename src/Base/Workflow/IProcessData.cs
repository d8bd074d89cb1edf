/*
 * Declares the store for a process form's values. Values keyed by ProcessFormKeyData can be set as
 * text or as raw id strings and read back as a string, an id string or a Guid. The store can also
 * report whether input was given, and can be written to and loaded from an XML string. Separate
 * temporary values are kept by plain name.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;

    /// <summary>
    /// 存储流程表单（差旅申请）的值
    /// </summary>
    public interface IProcessData
    {
        ProcessInstance ProcessInstance
        {
            get;
        }
        string GetStringID(ProcessFormKeyData name);
        Guid GetID(ProcessFormKeyData name);
        string GetString(ProcessFormKeyData name);
        void SetValue(ProcessFormKeyData name, string value);
        /// <summary>
        /// 保存原生字符串
        /// </summary>
        void SetValueID(ProcessFormKeyData name, string value);
        string CopyToXmlString();

        void Load(string xmlString);
        /// <summary>
        /// 检查用户在window form界面上有没有输入
        /// </summary>
        bool HasInputValue(ProcessFormKeyData name);
        bool HasInputValueID(ProcessFormKeyData name);
        bool HasInputValueID(Guid id);

        void SetTempValue(string name, string value);

        string GetTempValue(string name);
    }
}
