/*
 * Wraps one appraisal detail row. The constructor reads the ID, MainID, TargetID and Point columns
 * into fields, the properties expose them, and CopyTo writes the same four columns into another
 * row.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.EvateSystem;
namespace Kingdee.ERP.HRMS.Appraise
{
	/// <summary>
	/// DetailData 的摘要说明。
	/// </summary>
	public class DetailData
	{
		//明细数据ID
		private Guid	_id;
		//主表数据ID
		private Guid	_mainDataId;
		//考核项目ID
		private Guid	_targetId;
		//绩效得分
		private decimal _point;

		public DetailData(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow, "ID", out _id);
			DbUtils.GetValue(dataRow, "MainID", out _mainDataId);
			DbUtils.GetValue(dataRow, "TargetID", out _targetId);
			DbUtils.GetValue(dataRow, "Point", out _point);
		}
		
		//明细数据ID
		public Guid Id
		{
			get
			{
				return _id;
			}
		}
		
		//主表数据
		public MainData MainData
		{
			// Resolves the main record from the stored id on every read; nothing is cached in this
			// object.
			get
			{
				return MainDataFactory.Instance.GetMainData(_mainDataId);
			}
		}

		//考核项目
		public Target Target
		{
			get
			{
				return Target.GetTarget(_targetId);
			}
		}

		//绩效分数
		public decimal Point
		{
			get
			{
				return _point;
			}
		}

		// Writes the row's columns back; EntryCollection.BaseAdd uses it.
		public void CopyTo(DataRow dataRow)
		{
			dataRow["ID"] = _id;
			dataRow["MainID"] = _mainDataId;
			dataRow["TargetID"] = _targetId;
			dataRow["Point"] = _point;
		}
	}
}
