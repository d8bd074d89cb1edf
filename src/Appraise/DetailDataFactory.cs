/*
 * Reads, inserts and deletes appraisal score lines in BM_Ev_Detail, each tying a main record id to
 * a target id and a decimal point value. Reads use DbInfo and writes use DbUpdate, both with
 * parameterized SQL, and rows come back as DetailData or DetailDataCollection. Creating a line
 * inserts it and then reads it back by its new id.
 */
using System;
using System.Data;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.Appraise.ProcessEntity;
namespace Kingdee.ERP.HRMS.Appraise
{
	public class DetailDataFactory
	{
        /// <summary>
        /// The constructor is public, so other callers may make their own factories besides the
        /// shared Instance. The class holds no state, so separate instances behave the same.
        /// </summary>
        public DetailDataFactory()
		{
		}

		static private DetailDataFactory _instance = null;

		static public DetailDataFactory Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DetailDataFactory();
				}
				return _instance;
			}
		}

        /// <summary>
        /// 获取分录数据
        /// </summary>
        public DetailData GetDetailData(Guid dataId)
        {
            string sql =
                @"
				SELECT *
					FROM BM_Ev_Detail
						WHERE ID = ?
				";

            DbInfo dbInfo = new DbInfo();
            DataTable table;
            dbInfo.RunSelectCommand(
                sql,
                out table,
                DbUtils.MakeGuidInParam("ID", dataId)
            );
            // An unknown id returns null rather than throwing.
            if (table.Rows.Count > 0)
            {
                return new DetailData(table.Rows[0]);
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 清除分录信息
        /// </summary>
        public void ClearDetalData(Guid mainDataId)
        {
            // Removes every line of the given main record in one statement. A main id with no
            // lines deletes nothing.
            string sql =
                @"
				DELETE FROM BM_Ev_Detail
					WHERE MainId = ?
				";
            DbUpdate dbUpdate = new DbUpdate();
            dbUpdate.RunCommand(
                sql,
                DbUtils.MakeGuidInParam("MainID", mainDataId)
            );  
        }

        /// <summary>
        /// 创建分录
        /// </summary>
        public DetailData CreateDetailData(Guid mainDataId,Guid targetId,decimal point)
        {
            string sql =
                @"
				INSERT INTO BM_Ev_Detail
					(ID, MainID, TargetID, Point)
						VALUES (?, ?, ?, ?)
				";
            // The id is made here, not by the database, so the same value can read the new row
            // back.
            Guid nId = Guid.NewGuid();
            DbUpdate dbUpdate = new DbUpdate();
            dbUpdate.RunCommand(
                sql,
                DbUtils.MakeGuidInParam("ID", nId),
                DbUtils.MakeGuidInParam("MainID", mainDataId),
                DbUtils.MakeGuidInParam("TargetID", targetId),
                DbUtils.MakeDecimalInParam("Point", point)
                
                );
            // Returns the row as stored rather than an object built from the arguments, so the
            // caller sees what the table actually holds.
            return GetDetailData(nId );
        }

        public DetailDataCollection GetDetailDataList(MainData mainData)
        {
            string sql =
                @"
				SELECT *
					FROM BM_Ev_Detail
						WHERE MainID = ?
				";

            DbInfo dbInfo = new DbInfo();
            DataTable table;
            // Filters on MainID using mainData.Id. A main record with no lines gives a collection
            // over an empty table, and a null mainData throws at the Id read.
            dbInfo.RunSelectCommand(
                sql,
                out table,
                DbUtils.MakeGuidInParam("ID", mainData.Id)
            );
            return new DetailDataCollection(table);
        }
    }
}
