namespace Kingdee.ERP.HRMS.Base.Workflow
{
	using System;

	/// <summary>
	/// 数据类型，继承自这个枚举类型时候，new 下面的类型一次可以用int32, int16等代替
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// GUID类型
		/// </summary>
		Guid,
		/// <summary>
		/// 常见此类型时，务必用Int32,Int16等，不要用此类型，此类型目前不支持
		/// </summary>
		Integer = 1,
		
		/// <summary>
		/// 小数类型
		/// </summary>
		Decimal = 2,
		/// <summary>
		/// 字符串类型
		/// </summary>
		String = 3,
		/// <summary>
		/// 文件类型
		/// </summary>
		File = 4,

		/// <summary>
		/// 时间类型
		/// </summary>
		DateTime = 5,

		/// <summary>
		/// 布尔类型
		/// </summary>
		Boolean = 6,

		/// <summary>
		/// 长整型
		/// </summary>
		BigInteger = 7,

        /// <summary>
        /// Float类型
        /// </summary>
        Float = 8,

        /// <summary>
        /// 参与者类型
        /// </summary>
        Participant = 10,

		/// <summary>
		/// 用户类型
		/// </summary>
		User = 11,

		/// <summary>
		/// 组织类型
		/// </summary>
		UserGroup = 12,
		/// <summary>
		/// 雇员类型
		/// </summary>
		Employee = 13,

		/// <summary>
		/// 岗位类型
		/// </summary>
		Position = 14,

		/// <summary>
		/// OrganizationalUnit
		/// </summary>
		OrganizationalUnit = 15,

		/// <summary>
		/// AppraisePeriod
		/// </summary>
		AppraisePeriod = 16,
		
		/// <summary>
		/// 32位整型,完全等价于Integer
		/// </summary>
		Int32 = Integer,

		/// <summary>
		/// 16位整型
		/// </summary>
		Int16 = 30,

		/// <summary>
		/// 64位整型,完全等价于BigInteger
		/// </summary>
		Int64 = BigInteger ,

		/// <summary>
		/// 字节类型
		/// </summary>
		Byte = 31
	}
}
