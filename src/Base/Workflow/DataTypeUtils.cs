/*
 * Converts values between their runtime types, their string form and a DataType code.
 * ConvertToString and GetDataType both recognise bool, short, int, long, decimal, float, string
 * and DateTime, and throw for anything else. GetValue parses a string back into an object chosen
 * by a DataType code. GetDataTypeList builds a Name/Value table of five selectable types with
 * localized labels. The class is abstract and has only static members, so callers use it without
 * creating instances.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	///  数据类型工具类
	/// </summary>
	public abstract class DataTypeUtils
	{

		/// <summary>
		/// 转换成为字符串
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ConvertToString(object value)
		{
			// The checks run in order, and `is` is false for null, so null and every unlisted type
			// fall through to the exception at the end.
			if (value is bool)
			{
				// Lowercase text is used instead of bool.ToString's "True"/"False", which is
				// exactly what GetValue's Boolean case accepts after ToLower.
				return ((bool)value) ? "true" : "false";
			}

			if (value is short)
			{
				return ((short)value).ToString();
			}

			if (value is int)
			{
				return ((int)value).ToString();
			}

			if (value is long)
			{
				return ((long)value).ToString();
			}

			if (value is decimal)
			{
				return ((decimal)value).ToString();
			}

			if (value is float)
			{
				return ((float)value).ToString();
			}

			if (value is string)
			{
				return (string)value;
			}

			if (value is DateTime)
			{
				// Number and date ToString calls format with the current culture, and GetValue
				// parses with it too, so a round trip depends on both sides using the same
				// culture.
				return ((DateTime)value).ToString();
			}

			throw new Exception("To be suplied.");

		}

		/// <summary>
		/// 取得一个数据类型
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DataType GetDataType(object value)
		{
			if (value is bool)
			{
				return DataType.Boolean;
			}

			// Both short and int map to Integer, and GetValue turns Integer into int, so a short
			// sent through both methods comes back as int.
			if (value is short)
			{
				return DataType.Integer;
			}

			if (value is int)
			{
				return DataType.Integer;
			}

			if (value is long)
			{
				return DataType.BigInteger;
			}

			if (value is decimal)
			{
				return DataType.Decimal;
			}

			if (value is float)
			{
				return DataType.Float;
			}

			if (value is string)
			{
				return DataType.String;
			}

			if (value is DateTime)
			{
				return DataType.DateTime;
			}

			throw new Exception("To be suplied.");
		}

		/// <summary>
		/// 取得一个数据类型
		/// </summary>
		/// <returns></returns>
		public static object GetValue(string value, DataType dataType)
		{
			// Null returns before the switch, so even an unsupported dataType gives null rather
			// than an exception.
			if (value == null)
			{
				return null;
			}

			object obj;

			switch (dataType)
			{
				case DataType.Boolean:
					// Matching is case-insensitive: "TRUE" gives true, while "yes" or "1" throws.
					if (value.ToLower() == "true")
					{
						obj = true;
					}
					else if (value.ToLower() == "false")
					{
						obj = false;
					}
					else
					{
						throw new Exception("can not convert to boolean.");
					}
					break;

				case DataType.Byte:
					// The Parse calls throw on bad or out-of-range text; for example, "300"
					// overflows byte.
					obj = byte.Parse(value);
					break;

				case DataType.DateTime:
					obj = DateTime.Parse(value);
					break;

				case DataType.Decimal:
					obj = decimal.Parse(value);
					break;

				case DataType.Float:
					obj = float.Parse(value);
					break;

				case DataType.Int16:
					obj = short.Parse(value);
					break;

				case DataType.Integer:
					obj = int.Parse(value);
					break;

				case DataType.BigInteger:
					obj = long.Parse(value);
					break;

				case DataType.String:
					obj = value;
					break;

				default:
					// The message is built from the input text, not from the dataType code.
					throw new Exception(value.ToString() + "not supported. To be supllied");
			}
			return obj;
		}


		/// <summary>
		/// 得到数据类型列表表。
		/// </summary>
		/// <returns></returns>
		public static DataTable GetDataTypeList()
		{
			DataTable table = new DataTable();

			// The columns are added without a type, so they default to string and the integer
			// codes in Value are stored as text.
			table.Columns.Add("Name");
			table.Columns.Add("Value");

			DataRow row = table.NewRow();

			row[0] = HRResource.GetResource("是否", "009004025417");
			row[1] = (int)DataType.Boolean;

			table.Rows.Add(row);

			row = table.NewRow();
			row[0] = HRResource.GetResource("整数", "009004025418");
			row[1] = (int)DataType.Integer;

			table.Rows.Add(row);

			row = table.NewRow();
			row[0] = HRResource.GetResource("日期时间", "009004025419");
			row[1] = (int)DataType.DateTime;

			table.Rows.Add(row);


			row = table.NewRow();
			row[0] = HRResource.GetResource("数字（可带小数）", "009004025420");
			// The Float code is offered as the general number-with-decimals choice; the codes for
			// Decimal, BigInteger and the other types are not listed.
			row[1] = (int)DataType.Float;

			table.Rows.Add(row);

			row = table.NewRow();
			row[0] = HRResource.GetResource("文本", "009004025421");
			row[1] = (int)DataType.String;

			table.Rows.Add(row);

			return table;

		}
	}
}
