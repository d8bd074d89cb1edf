/*
 * Read-only record of one appraisal score level. The constructor reads ID, UnitID, LevelText,
 * LevelValue and Follow from a DataRow through DbUtils.GetValue, and the properties expose them.
 * CopyTo writes the same five columns back, so a loaded row round-trips under identical column
 * names.
 */
using System;
using Kingdee.ERP.HRMS.Data;
using System.Data;

namespace Kingdee.ERP.HRMS.Appraise
{
	public class Score
	{
		private Guid _id;
		private Guid _unitId;
		private string _levelText;
		private int _levelValue;
		private int _follow;

		public Score(DataRow dataRow)
		{
			DbUtils.GetValue(dataRow,"ID",out this._id);
			DbUtils.GetValue(dataRow,"UnitID",out this._unitId);
			DbUtils.GetValue(dataRow,"LevelText",out this._levelText);
			DbUtils.GetValue(dataRow,"LevelValue",out this._levelValue);
			DbUtils.GetValue(dataRow,"Follow",out this._follow);
		}

		public Guid Id
		{
			get
			{
				return this._id;
			}
		}

		public Guid UnitId
		{
			get
			{
				return this._unitId;
			}
		}

		public string LevelText
		{
			get
			{
				return this._levelText;
			}
		}

		public int LevelValue
		{
			get
			{
				return this._levelValue;
			}
		}

		public int Follow
		{
			get
			{
				return this._follow;
			}
		}

		public void CopyTo(DataRow dataRow)
		{
			// The target row must already have all five columns.
			dataRow["ID"] = this._id;
			dataRow["UnitID"] = this._unitId;
			dataRow["LevelText"] = this._levelText;
			dataRow["LevelValue"] = this._levelValue;
			dataRow["Follow"] = this._follow; 
		}
	}
}
