/*
 * Holds one workflow process category: its id, names in three languages and a description.
 * LoadData and CopyTo move these values between a DataRow and the public fields. Adding or
 * removing a process definition is passed to the shared ProcessCategoryFactory instance together
 * with this category.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 流程分类结构
	/// </summary>
	[Serializable]
	public class ProcessCategory
	{
        /// <summary>
        /// 构造函数(1)
        /// </summary>
        public ProcessCategory()
        {
        }

        /// <summary>
        /// 构造函数(2)
        /// </summary>
        /// <param name="dataRow"></param>
        public ProcessCategory(DataRow dataRow)
        {
            LoadData(dataRow);
        }

		/// <summary>
		/// 加载数据
		/// </summary>
		/// <param name="dataRow"></param>
		public void LoadData(DataRow dataRow)
		{
			// These column names must match the ones CopyTo writes, so that a row loaded here and
			// written back keeps the same five columns.
			DbUtils.GetValue(dataRow, "Id", out Id);
			DbUtils.GetValue(dataRow, "Name", out Name);
            DbUtils.GetValue(dataRow, "Name_CHT", out Name_CHT);
            DbUtils.GetValue(dataRow, "Name_EN", out Name_EN);
            DbUtils.GetValue(dataRow, "Description", out Description);
		}

		/// <summary>
		/// 向本分类添加一项流程定义
		/// </summary>
		/// <param name="process"></param>
		public void AddProcess(Process process)
		{
			ProcessCategoryFactory.Instance.AddProcessToCategory(this, process);
		}

		/// <summary>
		/// 移除一项流程定义
		/// </summary>
		/// <param name="process"></param>
		public void RemoveProcess(Process process)
		{
			ProcessCategoryFactory.Instance.RemoveProcessFromCategory(this, process);
		}

		public void CopyTo(DataRow dataRow)
		{
			// Assigns by column name, so the target row's table must already define all five
			// columns, or the assignment throws ArgumentException.
			dataRow["Id"] = Id;
			dataRow["Name"] = Name;
            dataRow["Name_CHT"] = Name_CHT;
            dataRow["Name_EN"] = Name_EN;
            dataRow["Description"] = Description;
		}

		public Guid Id;
		public String Name;
        public String Name_CHT;
        public String Name_EN;
        public String Description;
	}
}
