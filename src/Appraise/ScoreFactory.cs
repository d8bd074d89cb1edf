/*
 * Returns an organisational unit's appraisal score grades from BM_Ev_ScoreSet, through a
 * ScoreFactory that is created once and shared.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Base;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Appraise
{
	public class ScoreFactory
	{
		#region 单实例

		private static ScoreFactory _instance;
	
		private ScoreFactory()
		{
		}

		public static ScoreFactory Instance
		{
			get 
			{
				// 如果尚不存在实例则重新构建
				if (_instance == null)
					_instance = new ScoreFactory();

				// 返回实例
				return _instance;
			}
		}
		#endregion

		#region 查询

		/// <summary>
		/// 获取评分的等级集合
		/// </summary>
		public ScoreCollection GetScoreList(Guid unitId)
		{	

			string strSql = @"
				SELECT *
					FROM BM_Ev_ScoreSet
						WHERE UnitId = ?
							ORDER BY Follow 
				";

			DbInfo dbInfo = new DbInfo();

			DataTable dtScore;
			dbInfo.RunSelectCommand(
				strSql, out dtScore,
				DbUtils.MakeGuidInParam("UnitId", unitId));

			return new ScoreCollection(dtScore);

		}
		#endregion
	}
}
