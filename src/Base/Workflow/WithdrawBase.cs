/*
 * Supplies the shared steps for undoing an HR workflow case. Subclasses implement the two undo
 * paths and the employee lookups. This base class offers helpers that read the acting user,
 * reverse headcount counters on a position, mark records as withdrawn, list later business on an
 * employee and purge pay-item data. UpdatePositionInfo calls GetConditionValue to learn which
 * counters the employee's primary assignment contributed to, then subtracts those amounts. All
 * database work goes through DbUtils with positional ? parameters bound in order, so callers that
 * need an atomic undo run these helpers inside one transaction, as IndueWithdraw.SaveWithTrans
 * does.
 */
using System;
using System.Data;
using System.Globalization;
using Kingdee.ERP.HRMS.BusinessFacade.FrameSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.OrganizationSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Enum;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Data.Adapter;
using Kingdee.ERP.HRMS.Data.DAO;
using Kingdee.ERP.HRMS.Effective;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.K3.HR.Common.Log;


namespace Kingdee.ERP.HRMS.Base.Workflow ///abstract component
{
    /// <summary>
    /// 工作流抽象类：定义工作流的人事业务操作流程和模板，所有的业务操作都写在虚方法中。
    /// 具体的模板设计细节在构造函数中写，由其子类完成具体的操作流程。
    /// 注意：抽象类不能定义业务处理的静态方法，如果业务处理过于冗长，就需要单独拿出来，需要完成的模板流程就不能定义在私有方法中。
    /// 只能定义受保护的实例方法。
    /// </summary>
    public abstract class WithdrawBase
    {
        /// <summary>
        /// These are the two undo paths; a subclass picks which one to run for its case, as
        /// IndueWithdraw.SaveWithTrans does from the case's Type_ column.
        /// </summary>
        public abstract void WithdrawEfficentRecord();
        public abstract void WithdrawUnEfficentRecord();
        public abstract DataTable GetOtherStatusOfWorkflowByEmpId(Guid em_id);
        public abstract DataTable GetEmpLastRecord(Guid em_id);

        /// <summary>
        /// 获取当前语言，如"zh-CN"
        /// </summary>
        protected string CurrentLanguage
        {
            get { return HRResource.GetCultureInfo().Name; }
        }
        ///<summary>
        /// 获取当前操作用户
        ///</summary>
        protected User CurrentUser
        {
            get
            {
                // Returns null when no user name is available, so callers that dereference
                // CurrentUser need a request with a logged-in user.
                string currentUserName = WebUtils.GetCurrentUserName();
                if (currentUserName != null)
                {
                    return User.GetUser(currentUserName);
                }
                return null;
            }
        }

        /// <summary>
        /// 修改任职部门的卡编制
        /// </summary>
        /// <param name="positionid">职位id</param>
        /// <param name="emid">职员id</param>
        /// <param name="strNumberOwner">strNumberOwner（"PositionSettingInt","UnitCountInt","HRCountInt"）中的一个</param>
        /// <param name="strOwner">与strNumberOwner的意义对应</param>
        public virtual void UpdatePositionInfo(Guid positionid, Guid emid, string strNumberOwner, string strOwner)
        {
            //参数值改变数
            int positionSetting = 0, unitCount = 0;


            //修改部门和职位的计数

            //检查是否存在该职位（可能是新增的职位）
            string sql = "if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) \r\n            INSERT INTO ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
            // The ? markers bind in order: positionid for the existence check, a fresh row ID,
            // then positionid again for the insert. This means the later UPDATE always finds a
            // counter row for the position.
            DbUtils.RunCommand(sql, DbUtils.MakeGuidInParam("", positionid), DbUtils.MakeGuidInParam("", System.Guid.NewGuid()), DbUtils.MakeGuidInParam("", positionid));
            positionSetting = 0;
            unitCount = 0;
            // Reads the 0/1 flags from the employee's primary assignment. It throws when no
            // primary assignment exists, and then the counter row inserted above stays unless a
            // surrounding transaction rolls back.
            GetConditionValue(positionid, emid, out positionSetting, out unitCount);

            //取反
            positionSetting = -positionSetting;
            // Negating turns the flags into decrements. If the assignment counted toward both the
            // position setting and the unit count, each of the two named columns drops by 1; if
            // neither flag is set, the update adds 0.
            unitCount = -unitCount;

            // strNumberOwner receives the position-setting delta and strOwner the unit-count
            // delta. Both names are placed into the SQL text as column names, so they must be
            // columns of ORG_Position_EmpCountChangeInfo.
            sql = "update ORG_Position_EmpCountChangeInfo set " + strNumberOwner + " = " + strNumberOwner + " + ?," + strOwner + " = " + strOwner + " + ? where positionid=?";
            DbUtils.RunCommand(sql, DbUtils.MakeInt32InParam("", positionSetting), DbUtils.MakeInt32InParam("", unitCount), DbUtils.MakeGuidInParam("", positionid));
        }

        /// <summary>
        /// 根据记录的id，修改记录的状态
        /// </summary>
        /// <param name="recordID">记录的id</param>
        /// <param name="tableName">表名</param>
        public virtual void UpdateRecordStatus(Guid recordID, string tableName)
        {
            string strSql = "";
            // Writes status 2 to the record whose ID matches. tableName goes straight into the
            // statement, so it must name a table with ID and IsValidstatus columns.
            strSql = "UPDATE " + tableName + " SET IsValidstatus=2 WHERE ID=?";
            DbUtils.RunCommand(strSql, DbUtils.MakeGuidInParam("ID", recordID));
        }

        /// <summary>
        /// 取职位的状态和部门的状态
        /// </summary>
        public virtual DataTable getPositionInUnitInfo(Guid positionId, Guid unitId)
        {
            string strSql = "";
            // The WHERE on ou.id makes the left join act like an inner join. A row comes back only
            // when the position belongs to the given unit; otherwise the table is empty. IsDelete
            // and StatusID are returned raw for the caller to judge.
            strSql = @"select op.IsDelete,ou.StatusID from org_position op
					left join org_unit ou on ou.ID=op.UnitID
					where op.id=? 
					and ou.id=?
				";
            DataTable dt;
            DbUtils.RunSelectCommand(strSql, out dt, DbUtils.MakeGuidInParam("", positionId), DbUtils.MakeGuidInParam("", unitId));
            return dt;
        }

        /// <summary>
        /// 检查该职员是否已发生过业务（离职,辞退,离退休,转岗,转入,转出,衔次调整,离职保留）
        /// </summary>
        /// <param name="em_id">职员id</param>
        /// <param name="dtime">审批日期</param>
        public virtual DataTable GetEmpOperationAfterTime(Guid em_id, DateTime dtime)
        {
            string strSql = "";
            // Unions ten business tables, tagging each row with a Type from '1' to '10' for its
            // source, and keeps only effective rows (status 1) dated strictly after dtime.
            // ApproveDate is a yyyy-mm-dd string, so the descending sort lists the latest business
            // first. An empty table means nothing happened after dtime.
            strSql = @"
			select IsValidStatus,EmployeeName,'1' As Type,CONVERT(char(10),DimissionDate,21) as ApproveDate
				from Wf_biz_DimissionInfo where EM_ID = '{1}'
  				And DimissionDate>'{0}' And IsValidStatus = 1 
			union
			select IsValidStatus,EmployeeName,'2' As Type,CONVERT(char(10),FireDate,21) AS ApproveDate
				from Wf_biz_FireInfo where  EM_ID = '{1}'
  				And FireDate>'{0}' And IsValidStatus = 1 
			union
			select IsValidStatus,EmployeeName,'3' As Type,CONVERT(char(10),InUnActivatedServiceDate,21) AS ApproveDate 
				from Wf_biz_InUnActivatedServiceInfo where EM_ID ='{1}'
				And InUnActivatedServiceDate>'{0}' And IsValidStatus = 1
			union
			select IsValidStatus,EmployeeName,'4' As Type,CONVERT(char(10),RedployDate,21) AS ApproveDate 
				from Wf_biz_RedployInfo where EM_ID = '{1}'
				And RedployDate>'{0}' And IsValidStatus = 1
			union
			select IsValidStatus,EmployeeName,'5' As Type,CONVERT(char(10),RetireDate,21) as ApproveDate
				from Wf_biz_RetireInfo where EM_ID = '{1}'
  				And RetireDate> '{0}' And IsValidStatus = 1
			union
			select IsValidStatus,EmployeeName,'6' As Type,CONVERT(char(10),TransferInDate,21) AS ApproveDate
				from Wf_biz_TransferInInfo where EM_ID = '{1}'
				And TransferInDate>'{0}'  And IsValidStatus = 1
			union
			select IsValidStatus,EmployeeName,'7' As Type,CONVERT(char(10),TransferOutDate,21) AS ApproveDate
				from Wf_biz_TransferOutInfo where EM_ID = '{1}'
				And TransferOutDate>'{0}' And IsValidStatus = 1
			union
			select FIsValidStatus AS IsValidStatus,FEmployeeName as EmployeeName,'8' As Type,CONVERT(char(10),FValidDate,21) as ApproveDate
				from HR_Wf_biz_RankChangeInfo where EM_ID = '{1}'
				And FValidDate>'{0}' And FIsValidStatus = 1
			union
			select IsValidStatus,EmployeeName,'9' As Type,CONVERT(char(10),InActiveServiceDate,21) AS ApproveDate
				from Wf_biz_InActiveServiceInfo	where EM_ID='{1}' 
				And InActiveServiceDate>'{0}' And IsValidStatus=1					
			union
			select IsValidStatus,EmployeeName,'10' As Type,CONVERT(char(10),ReEngageBeginDate,21) AS ApproveDate
				from Wf_biz_ReEngageInfo Where EM_ID='{1}' 
				And ReEngageBeginDate>'{0}' And IsValidStatus=1
			ORDER BY ApproveDate desc
			";
            // Each quoted '{1}' and '{0}' is replaced by the employee GUID text and by dtime's
            // ISO 8601 text. SQL Server then converts that text when comparing it with the date
            // columns.
            strSql = strSql.Replace("{1}", em_id.ToString());
            strSql = strSql.Replace("{0}", dtime.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture));
            DataTable dtsource;
            DbUtils.RunSelectCommand(strSql, out dtsource);
            return dtsource;
        }


        /// <summary>
        /// 获取任职信息表中职位是否计算卡编制和部门是否计算编制数
        /// 1-计数
        /// 0-不计数
        /// </summary>
        /// <param name="positionSetting">返回是否将职位计算卡编制,1-计算，0-不计算</param>
        /// <param name="unitCount">返回是否将部门计算编制人数，1-计算，0-不计算</param>
        public virtual void GetConditionValue(Guid positionid, Guid emid, out int positionSetting, out int unitCount)
        {
            string strSql = "select isInludedInPositionSetting,isInludedInUnitCount from org_position_employee where emid=? and isPrimary=1";
            DataTable dtpositionEmp = null;
            // Only the primary assignment row is read, and READ_UNCOMMITTED makes uncommitted
            // changes visible to this lookup.
            DbUtils.RunSelectCommand(strSql, Isolation.READ_UNCOMMITTED, out dtpositionEmp, DbUtils.MakeGuidInParam("", emid));
            if (dtpositionEmp == null || dtpositionEmp.Rows.Count < 1)
            {
                throw new Exception(HRResource.GetResource("未找到该职员的任职职位！", "009004025551"));
            }
            // Each flag becomes 1 only when the stored value converts to exactly 1; NULL and any
            // other number yield 0. If several primary rows exist, only the first is used.
            if (dtpositionEmp.Rows[0][0] == DBNull.Value || dtpositionEmp.Rows[0][0] == null)
            {
                positionSetting = 0;
            }
            else if (Convert.ToInt32(dtpositionEmp.Rows[0][0]) == 1)
            {
                positionSetting = 1;
            }
            else
            {
                positionSetting = 0;
            }

            if (dtpositionEmp.Rows[0][1] == DBNull.Value || dtpositionEmp.Rows[0][1] == null)
            {
                unitCount = 0;
            }
            else if (Convert.ToInt32(dtpositionEmp.Rows[0][1]) == 1)
            {
                unitCount = 1;
            }
            else
            {
                unitCount = 0;
            }

        }

        /// <summary>
        /// 判断任务是否已经存在
        /// </summary>
        public bool IsExistJobSchedulers(string affairID, string className)
        {
            object obj = null;
            // Single quotes are doubled and null becomes empty before the values are spliced into
            // literals. The affair ID is matched as a substring anywhere in Args, and any returned
            // row means true.
            string safeClassName = (className ?? string.Empty).Replace("'", "''");
            string safeAffairID = (affairID ?? string.Empty).Replace("'", "''");
            string strsql = "Select 1 from HRMS_JobSchedulers  WHERE TaskName ='" + safeClassName + "' AND Args Like '%" + safeAffairID + "%'";
            obj = DbUtils.RunScalarCommand(strsql);
            return obj != null;
        }

        /// <summary>
        /// 删除正式记录表薪酬项目数据和历史表薪酬项目数据
        /// </summary>
        public void DeletePaItemDatabyAffairID(Guid affairID)
        {
            string strSql = "";
            // History rows are removed first because they are found through the temp table's
            // FBatchID for this affair; deleting HR_PA_ItemTempData first would leave nothing to
            // join on. Both ? markers take the same affairID.
            strSql = @" Delete a from HR_PA_ItemHistory a 
                     Inner join HR_PA_ItemTempData b on a.FBatchID=b.FBatchID
                     and b.FaffairID= ?
                   DELETE HR_PA_ItemTempData WHERE FAffairID= ? ";
            DbUtils.RunCommand(strSql, DbUtils.MakeGuidInParam("FAffairID", affairID), DbUtils.MakeGuidInParam("FAffairID", affairID));
        }
    }

}
