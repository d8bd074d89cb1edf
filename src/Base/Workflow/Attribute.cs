/*
 * Declares contracts for key/value attributes. An attribute exposes its key, a settable string
 * value and the accessor it belongs to. A factory sets, reads, removes and lists attributes for a
 * given accessor, and an accessor gets and sets values by key.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 属性接口
	/// </summary>
	public interface IAttribute 
	{
		string Key
		{
			get;
		}
		string Value
		{
			get;
			set;
		}

		IAttributeAccessor Accessor
		{
			get;
		}
	}

	/// <summary>
	/// 属性陪管接口
	/// </summary>
	public interface IAttributeFactory
	{
		void SetAttribute(IAttributeAccessor accessor, string key, object value);
		object GetAttribute(IAttributeAccessor accessor, string key);
		void RemoveAttribute(IAttributeAccessor accessor, string key);
		AttributeCollection GetAttributeList(IAttributeAccessor accessor);
	}


	/// <summary>
	/// 属性访问器
	/// </summary>
	public interface IAttributeAccessor
	{
		object GetAttribute(string key);
		void SetAttribute(string key, object value);
	}
}
