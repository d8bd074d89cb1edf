/*
 * Carries an employee's secondment-out request (借调调出) from form checks through approval to the
 * dated change of posts. Workflow callbacks validate the form in DoCheckData and send tasks and
 * mails. On completion they call Handle, which writes a Wf_biz_TransferOutInfo row and queues a
 * scheduled job for the planned effective date. The job's argument string holds the operator ID,
 * the record ID and the language. When the scheduler calls Execute, SaveWithTrans reloads the
 * record into the trans field, records the position change, and rewrites the employee's rows for
 * the old (A) and new (B) position. It then updates title, level, history and salary sync.
 * UpdateEmpContInfo adds temporary per-position headcount deltas on a pId save and subtracts them
 * when the job inserts the employee's org_position_employee row for B.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HistorySystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Exceptions;
using Kingdee.ERP.HRMS.Common.Schedule;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Base.Workflow.Exceptions;

using Kingdee.K3.HR.Common;
using Kingdee.K3.HR.Common.Log;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// 员工三类人员借调调出业务处理类。
	/// </summary>
	public class TransferOutHandler : DefaultHandler,IScheduledJob
	{
		/// <summary>
		/// Constant returned unchanged by the Index override.
		/// </summary>
		private static readonly int INDEX = 10;
		/// <summary>
		/// Secondment-out record that SaveWithTrans loads from the job's arguments.
		/// ExecutePositionChange and the rest of SaveWithTrans read it, so it must be assigned
		/// first, and it holds whichever job last ran on this instance.
		/// </summary>
		private TransferOut trans;	
		public TransferOutHandler()
		{
		}

		#region 重写方法
		/// <summary>
		/// Returns a fresh handler rather than this one, so a caller that uses NewInstance gets its
		/// own trans field.
		/// </summary>
		public override IBizInfoHandler NewInstance
		{
			get{return new TransferOutHandler();}
		}
		

		public override int Index
		{
			get{return INDEX;}
		}

		public override string Name
		{
			// Localized display name; ExecutePositionChange looks up the same resource again in
			// the job's own language.
			get{return HRResource.GetResource("借调调出","009004025857");}
		}

		/// <summary>
		/// Table that TempSaveData and HandlerTemp insert into and whose IsValidStatus
		/// SaveWithTrans sets to 1 once the change is applied.
		/// </summary>
		public override string TableName
		{
			get{return "Wf_biz_TransferOutInfo";}
		}
		#endregion

		#region 接口方法(IScheduleJob成员的实现)
        /// <summary>
        /// 借调记录ID属性名
        /// </summary>
        public static string TransferInfoIDName = HRResource.GetResource("借调记录ID", "009004025854");

		/// <summary>
		/// job 执行事项
		/// </summary>
		/// <param name="job">计划任务器信息对象</param>	
		public void Execute(JobEntry job)
		{				
			// SaveWithTrans is passed as a delegate with the job as its single params argument,
			// which is why it unpacks paramsList[0]. Every table write of the change happens
			// inside this one Run call.
			RunInTransaction rt = new RunInTransaction();
			rt.Run(new RunInTransactionWithParamsDelegate(SaveWithTrans),job);
			rt.Dispose();
		}

		//以公共方式调用不能在AR中调用的方法
		private void SaveWithTrans(params Object[] paramsList)
		{
			// ArgsString has the form operator,recordId,language as built by MakeJobEntryArgs.
			// GetStringFromArgs picks the parts by position.
			JobEntry job =(JobEntry)paramsList[0];
			string sql;

			// Index 1 is the Wf_biz_TransferOutInfo ID that Handle wrote, either the process
			// instance ID or pId. The Guid constructor throws when that part is not a GUID, so a
			// malformed argument string stops the job before any write.
			Guid transferId = new Guid(GetStringFromArgs(job.ArgsString,"transferid"));
			trans = new TransferOut(transferId);

			// IsValidStatus 1 means the change was already applied, because the update near the
			// end of this method sets it. A second run of the same job therefore returns here
			// without touching any table.
			if(trans == null || trans.IsValidStatus == 1)
			{
				return;
			}


			// TransferOutUnit chooses the branch below. With 0, position A stays the primary post
			// and B is added as a temporary secondary post. Any other value makes B the primary
			// post and demotes A to secondary.
			int inUnit = trans.TransferOutUnit;//系统判断
			#region 取出变量值

			Guid emID = trans.EM_ID;
			Guid transOutTypeID = trans.TransferOutType;
			Guid positionIDA = trans.A_PositionID;
			Guid positionIDB = trans.B_PositionID;
			int IsNoneUnitCount = trans.IsNoneUnitCount;
			int IsNoneUnitPosSetting = trans.IsNoneUnitPosSetting;
            // These dates are cut to yyyy-MM-dd strings and later parsed back with DateTime.Parse,
            // which drops the time of day. The approve date comes from the job's start time, not
            // from the form, so a job started at 08:30 stores midnight of that day.
            string transOutDate = trans.TransferOutDate.ToString("yyyy-MM-dd");
            string applydate = trans.ApplicationDate.ToString("yyyy-MM-dd");
            string approveDate = job.StartAtTime.ToString("yyyy-MM-dd");

			// Both positions are loaded up front because their names, unit IDs, unit names, unit
			// codes, full unit names and superior positions are copied into the new
			// wf_biz_inpositioninfo rows. jobLevelIDA and jobLevelIDB hold each position's Job ID,
			// or Guid.Empty when the position has no Job; superPosA and superPosB fall back to
			// Guid.Empty the same way.
			Employee emp = new Employee(emID);
			Position positionA = new Position(positionIDA);//原职位相关信息
			Job jobA = positionA.Job;
			Guid jobLevelIDA = Guid.Empty;
			if(jobA != null)
			{
				jobLevelIDA = jobA.ID;
			}
			Guid orgIDA = positionA.OrgUnitID;
            string unitCodeA = positionA.OrganizationalUnit.Code;
			Guid superPosA =Guid.Empty;
			if(positionA.HigherUp!=null)
			{
				superPosA = positionA.HigherUp.ID;
			}
			
			
			Position positionB = new Position(positionIDB);//新职位相关信息
			Job jobB = positionB.Job;
			Guid jobLevelIDB = Guid.Empty;
			if(jobB != null)
			{
				jobLevelIDB = jobB.ID;
			}
			Guid orgIDB = positionB.OrgUnitID;
			string unitCodeB = positionB.OrganizationalUnit.Code;
			Guid superPosB =Guid.Empty;
			if(positionB.HigherUp!=null)
			{
				superPosB = positionB.HigherUp.ID;
			}

			#endregion

			// Seconding to the same position returns before ExecutePositionChange and before any
			// write. The record therefore keeps IsValidStatus 0.
			if(positionIDA == positionIDB)
			{
				return;
			}
			
			DateTime entergroupDate;
			DateTime enterCompanyDate;
			DateTime enterDeptDate;
			DateTime rejoingroupDate;
			Guid transferrootid;

			// The position change is recorded through EmployeeRecorder before the direct table
			// writes below. It reads the trans field assigned above, not the local copies.
			ExecutePositionChange(job,inUnit);
			EmployeeWorkInfo info = new EmployeeWorkInfo(emID);
			// isjob turns ISInPositionNumber into 0 or 1. It is written as the position-setting
			// flag of whichever post stays or becomes primary.
			bool isInPosNum = info.ISInPositionNumber;
			int isjob = 0;
			if(isInPosNum)
			{
				isjob = 1;
			}

			// Fallbacks when no current primary row exists for position A: the four dates stay
			// DateTime.MinValue and the transfer root stays Guid.Empty, and both are still written
			// into the new rows.
			entergroupDate = DateTime.MinValue;
			enterCompanyDate = DateTime.MinValue;
			enterDeptDate = DateTime.MinValue;
			rejoingroupDate = DateTime.MinValue;
			transferrootid = Guid.Empty;
			//获取对象原职位的相关信息参照异动处理流程
			sql = "select * from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1 and isprimary=1 and tempTransferType is null";
			DataTable dt = null;
			// Reads the employee's current, primary, non-temporary row for position A. This is the
			// row the update below closes, so its entry dates must be captured before that update
			// runs.
			DbUtils.RunSelectCommand(sql,Isolation.ReadCommitted,out dt,DbUtils.MakeGuidInParam("",emID),
                DbUtils.MakeGuidInParam("",positionIDA));
			// Only the first returned row is used. With no rows, the fallbacks above stand.
			if(dt!=null && dt.Rows.Count>0)
			{
				if(dt.Rows[0]["entergroupdate"] != DBNull.Value)
				{
					entergroupDate = Convert.ToDateTime(dt.Rows[0]["entergroupdate"]);
				}
				if(dt.Rows[0]["entercompanydate"] != DBNull.Value)
				{
					enterCompanyDate = Convert.ToDateTime(dt.Rows[0]["entercompanydate"]);
				}
				if(dt.Rows[0]["enterDeptdate"] != DBNull.Value)
				{
					enterDeptDate = Convert.ToDateTime(dt.Rows[0]["enterDeptdate"]);
				}
				if(dt.Rows[0]["rejoingroupdate"] != DBNull.Value)
				{
					rejoingroupDate = Convert.ToDateTime(dt.Rows[0]["rejoingroupdate"]);
				}
				// The transfer root is copied when the old row already has one; otherwise the old
				// row's own ID becomes the root. Each later row in a chain of moves therefore
				// points at the chain's first row.
				if(dt.Rows[0]["FTransferRoot"] != DBNull.Value)
				{
					transferrootid= new Guid(dt.Rows[0]["FTransferRoot"].ToString());
				}
				else
				{
					transferrootid = new Guid(dt.Rows[0]["ID"].ToString());
				}
			}

			// Employee stays attached to the original unit. A is rewritten as the current primary
			// post and B is added as a temporary secondary post.
			if(inUnit == 0)//职员借出非所属单位
			{
				// Closing the old current row first, with dimissionDate set to the transfer-out
				// date, is what lets the "if not exists" guard below insert a fresh current row
				// for A. Without it the guard would find the old row and skip the insert.
				sql = "update wf_biz_inpositioninfo set iscurstatus=0,dimissionDate=? where em_id=? and positionid=? and iscurstatus=1 and isprimary=1 and tempTransferType is null";
				DbUtils.RunCommand(sql,
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDA));

				// The first two parameters feed the existence guard. The remaining 23 fill the
				// placeholder columns in order, and iscurstatus is the literal 1. The parameter
				// list must keep exactly this order.
				sql = @"if not exists(select id from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1) 
				insert into wf_biz_inpositioninfo(id,em_id,employeename,positionid,positionname,unitid,unitname,
                inpositiondate,applicationdate,approvedate,entertype,isprimary,parentpositionid,
                isinludedinpositionsetting,isinludedinunitcount,unitcode,temptransfertype,iscurstatus,
                entergroupdate,enterCompanyDate,enterDeptdate,rejoingroupdate,FUnitFullName,FTransferRoot)
                                values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,1,?,?,?,?,?,?)";
				// New A row in this branch: entertype is the secondment type, isprimary 1,
				// position-setting flag isjob, unit-count flag 1, temptransfertype 0, and the
				// transfer root carried over from the closed row.
				DbUtils.RunCommand(sql,
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeNVarCharInParam("",emp.Name,50),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeNVarCharInParam("",positionA.Name,100),
                    DbUtils.MakeGuidInParam("",orgIDA),
                    DbUtils.MakeNVarCharInParam("",positionA.OrganizationalUnit.Name,100),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(applydate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(approveDate)),
					DbUtils.MakeGuidInParam("",transOutTypeID),
					DbUtils.MakeInt32InParam("",1),
					DbUtils.MakeGuidInParam("",superPosA),
					DbUtils.MakeInt32InParam("",isjob),
                    DbUtils.MakeInt32InParam("",1),
                    DbUtils.MakeNVarCharInParam("",unitCodeA,150),
					DbUtils.MakeInt32InParam("",0),
					DbUtils.MakeDateTimeInParam("",entergroupDate),
					DbUtils.MakeDateTimeInParam("",enterCompanyDate),
					DbUtils.MakeDateTimeInParam("",enterDeptDate),
					DbUtils.MakeDateTimeInParam("",rejoingroupDate),
					DbUtils.MakeNVarCharInParam("",positionA.OrganizationalUnit.FullName,800),
					DbUtils.MakeGuidInParam("",transferrootid)
					);
                
                sql = @"if not exists(select id from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1) 
				insert into wf_biz_inpositioninfo(id,em_id,employeename,positionid,positionname,unitid,unitname,
                inpositiondate,applicationdate,approvedate,entertype,isprimary,parentpositionid,
                isinludedinpositionsetting,isinludedinunitcount,unitcode,temptransfertype,iscurstatus,
                entergroupdate,enterCompanyDate,enterDeptdate,rejoingroupdate,FUnitFullName,FTransferRoot)
                                values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,1,?,?,?,?,?,?)";
				// New B row in this branch: isprimary 0, position-setting and unit-count flags
				// taken from the record's IsNoneUnitPosSetting and IsNoneUnitCount,
				// temptransfertype 1, and transfer root Guid.Empty.
				DbUtils.RunCommand(sql,
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeNVarCharInParam("",emp.Name,50),
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeNVarCharInParam("",positionB.Name,100),
                    DbUtils.MakeGuidInParam("",orgIDB),
                    DbUtils.MakeNVarCharInParam("",positionB.OrganizationalUnit.Name,100),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(applydate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(approveDate)),
					DbUtils.MakeGuidInParam("",transOutTypeID),
					DbUtils.MakeInt32InParam("",0),
					DbUtils.MakeGuidInParam("",superPosB),
					DbUtils.MakeInt32InParam("",IsNoneUnitPosSetting),
					DbUtils.MakeInt32InParam("",IsNoneUnitCount),
                    DbUtils.MakeNVarCharInParam("",unitCodeB,150),
					DbUtils.MakeInt32InParam("",1),
					DbUtils.MakeDateTimeInParam("",entergroupDate),
					DbUtils.MakeDateTimeInParam("",enterCompanyDate),
					DbUtils.MakeDateTimeInParam("",enterDeptDate),
					DbUtils.MakeDateTimeInParam("",rejoingroupDate),
					DbUtils.MakeNVarCharInParam("",positionB.OrganizationalUnit.FullName,800),
					DbUtils.MakeGuidInParam("",Guid.Empty));
				sql = "update org_position_employee set isPrimary=?,isInludedInUnitCount=?,isInludedInpositionSetting=?,tempTransfertype=0 where positionid=? and emid=? and isprimary=1";
				// The membership row for A stays primary and counted in the unit, with isjob as
				// its position-setting flag. Only rows that are already primary (isprimary=1) are
				// touched.
				DbUtils.RunCommand(sql,
                    DbUtils.MakeInt32InParam("",1),
                    DbUtils.MakeInt32InParam("",1),
                    DbUtils.MakeInt32InParam("",isjob),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeGuidInParam("",emID));
				sql = "select count(*) from org_position_employee where positionid=? and emid=?";
				// count(*) comes back as a boxed int and is cast directly. A count of 0 means the
				// employee has no membership row for B yet.
				int count = (int) DbUtils.RunScalarCommand(sql,Isolation.ReadCommitted,
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeGuidInParam("",emID));
				if(count < 1)
				{
					// Adds B as a non-primary temporary membership (temptransfertype 1, index_ -1)
					// carrying the record's flags. When a row for B already exists, it is left
					// unchanged.
					sql = @"insert into org_position_employee(positionid,emid,isprimary,IsInludedInUnitCount,isInludedInPositionSetting,tempTransfertype,index_)
                            values(?,?,?,?,?,1,-1)";
					DbUtils.RunCommand(sql,
                        DbUtils.MakeGuidInParam("",positionIDB),
                        DbUtils.MakeGuidInParam("",emID),
                        DbUtils.MakeInt32InParam("",0),
                        DbUtils.MakeInt32InParam("",IsNoneUnitCount),
                        DbUtils.MakeInt32InParam("",IsNoneUnitPosSetting));

					// isAudit true subtracts the deltas that the pId Handle overload added when
					// the request was saved. It runs only on the path that just inserted the B
					// membership row.
					this.UpdateEmpContInfo(positionIDA,positionIDB,isInPosNum,inUnit,IsNoneUnitPosSetting,IsNoneUnitCount,true);
				}
			}
				
				
			else//职员借出所属单位
			{
				// Employee moves into the new unit: B becomes the primary post and A is kept as a
				// secondary post. The old row is closed first for the same guard reason as in the
				// other branch.
				sql = "update wf_biz_inpositioninfo set iscurstatus=0,dimissionDate=? where em_id=? and positionid=? and iscurstatus=1 and isprimary=1 and tempTransferType is null";
				DbUtils.RunCommand(sql,
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
					DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDA));
				sql = @"if not exists(select id from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1) 
				insert into wf_biz_inpositioninfo(id,em_id,employeename,positionid,positionname,unitid,unitname,
                inpositiondate,applicationdate,approvedate,entertype,isprimary,parentpositionid,
                isinludedinpositionsetting,isinludedinunitcount,unitcode,temptransfertype,iscurstatus,
                entergroupdate,enterCompanyDate,enterDeptdate,rejoingroupdate,FUnitFullName,FTransferRoot)
                                values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,1,?,?,?,?,?,?)";
				// New A row in this branch: isprimary 0, position-setting and unit-count flags
				// from the record, temptransfertype 0, and the carried transfer root.
				DbUtils.RunCommand(sql,
					DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeNVarCharInParam("",emp.Name,50),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeNVarCharInParam("",positionA.Name,100),
                    DbUtils.MakeGuidInParam("",orgIDA),
                    DbUtils.MakeNVarCharInParam("",positionA.OrganizationalUnit.Name,100),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(applydate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(approveDate)),
					DbUtils.MakeGuidInParam("",transOutTypeID),
					DbUtils.MakeInt32InParam("",0),
					DbUtils.MakeGuidInParam("",superPosA),
					DbUtils.MakeInt32InParam("",IsNoneUnitPosSetting),
					DbUtils.MakeInt32InParam("",IsNoneUnitCount),
                    DbUtils.MakeNVarCharInParam("",unitCodeA,150),
					DbUtils.MakeInt32InParam("",0),
					DbUtils.MakeDateTimeInParam("",entergroupDate),
					DbUtils.MakeDateTimeInParam("",enterCompanyDate),
					DbUtils.MakeDateTimeInParam("",enterDeptDate),
					DbUtils.MakeDateTimeInParam("",rejoingroupDate),
					DbUtils.MakeNVarCharInParam("",positionA.OrganizationalUnit.FullName,800),
					DbUtils.MakeGuidInParam("",transferrootid));
                
                sql = @"if not exists(select id from wf_biz_inpositioninfo where em_id=? and positionid=? and iscurstatus=1) 
				insert into wf_biz_inpositioninfo(id,em_id,employeename,positionid,positionname,unitid,unitname,
                inpositiondate,applicationdate,approvedate,entertype,isprimary,parentpositionid,
                isinludedinpositionsetting,isinludedinunitcount,unitcode,temptransfertype,iscurstatus,
                entergroupdate,enterCompanyDate,enterDeptdate,rejoingroupdate,FUnitFullName,FTransferRoot)
                                values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,1,?,?,?,?,?,?)";
				// New B row in this branch: isprimary 1, position-setting flag isjob, unit-count
				// flag 1, temptransfertype 1, and transfer root Guid.Empty.
				DbUtils.RunCommand(sql,
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                    DbUtils.MakeGuidInParam("",emID),
                    DbUtils.MakeNVarCharInParam("",emp.Name,50),
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeNVarCharInParam("",positionB.Name,100),
                    DbUtils.MakeGuidInParam("",orgIDB),
                    DbUtils.MakeNVarCharInParam("",positionB.OrganizationalUnit.Name,100),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(applydate)),
                    DbUtils.MakeDateTimeInParam("",DateTime.Parse(approveDate)),
					DbUtils.MakeGuidInParam("",transOutTypeID),
					DbUtils.MakeInt32InParam("",1),
					DbUtils.MakeGuidInParam("",superPosB),
					DbUtils.MakeInt32InParam("",isjob),
					DbUtils.MakeInt32InParam("",1),
                    DbUtils.MakeNVarCharInParam("",unitCodeB,150),
					DbUtils.MakeInt32InParam("",1),
					DbUtils.MakeDateTimeInParam("",entergroupDate),
					DbUtils.MakeDateTimeInParam("",enterCompanyDate),
					DbUtils.MakeDateTimeInParam("",enterDeptDate),
					DbUtils.MakeDateTimeInParam("",rejoingroupDate),
					DbUtils.MakeNVarCharInParam("",positionB.OrganizationalUnit.FullName,800),
					DbUtils.MakeGuidInParam("",Guid.Empty));
				
				#region 更新员工的任职日期
				// Only this branch moves the employee's in-position date in HM_EM_WORKINFO,
				// setting it to the transfer-out date.
				sql = "UPDATE HM_EM_WORKINFO SET InPositionDate = ? WHERE EM_ID = ?";
				DbUtils.RunCommand(sql,
					DbUtils.MakeDateTimeInParam("",DateTime.Parse(transOutDate)),
					DbUtils.MakeGuidInParam("", emID));
				#endregion

				sql = "update org_position_employee set isPrimary=?,isInludedInUnitCount=?,isInludedInpositionSetting=?,tempTransfertype=0 where positionid=? and emid=? and isprimary=1";
				// Demotes the membership row for A to secondary and applies the record's flags.
				// The filter isprimary=1 means an already-demoted row is not matched.
				DbUtils.RunCommand(sql,
					DbUtils.MakeInt32InParam("",0),
                    DbUtils.MakeInt32InParam("",IsNoneUnitCount),
					DbUtils.MakeInt32InParam("",IsNoneUnitPosSetting),
                    DbUtils.MakeGuidInParam("",positionIDA),
                    DbUtils.MakeGuidInParam("",emID));
				
				sql = "select count(*) from org_position_employee where positionid=? and emid=?";
				int count = (int) DbUtils.RunScalarCommand(sql,Isolation.ReadCommitted,
                    DbUtils.MakeGuidInParam("",positionIDB),
                    DbUtils.MakeGuidInParam("",emID));
				if(count < 1)
				{
					sql = @"insert into org_position_employee(positionid,emid,isprimary,IsInludedInUnitCount,isInludedInPositionSetting,tempTransfertype,index_)
                            values(?,?,?,?,?,1,-1)";
					// Inserts B as the primary membership, counted in the unit, with isjob as its
					// position-setting flag.
					DbUtils.RunCommand(sql,
                        DbUtils.MakeGuidInParam("",positionIDB),
                        DbUtils.MakeGuidInParam("",emID),
                        DbUtils.MakeInt32InParam("",1),
						DbUtils.MakeInt32InParam("",1),
						DbUtils.MakeInt32InParam("",isjob));

					this.UpdateEmpContInfo(positionIDA,positionIDB,isInPosNum,inUnit,IsNoneUnitPosSetting,IsNoneUnitCount,true);
				}

			}
			

            // Marks every pending record of this employee as applied, not only the one loaded
            // above. Any later job for those records then exits at the status check.
            sql = " Update wf_biz_transferoutinfo set isvalidstatus = 1 where EM_ID =? and isvalidstatus = 0";
			DbUtils.RunCommand(sql,DbUtils.MakeGuidInParam(string.Empty,emID));			

            #region 职称变化
            string newJobTitleID = this.trans.B_JobTitleID.ToString();
			string oldJobTitleID = this.trans.A_JobTitleID.ToString();
			// Guid.ToString never returns an empty string, so the test comes down to this: the new
			// title is set and differs from the old one. For example, an old title of Guid.Empty
			// and a set new title pass.
			if(newJobTitleID != string.Empty && newJobTitleID != Guid.Empty.ToString() && newJobTitleID != oldJobTitleID)
			{
				sql = @"SELECT Count(ISNULL(Index_,0))
										FROM HM_EM_Speciality
										WHERE ID=?";
				// Counts HM_EM_Speciality rows with the new title's ID. The title is applied only
				// when at least one such row exists.
				object result = DbUtils.RunScalarCommand(sql,DbUtils.MakeGuidInParam("",this.trans.B_JobTitleID));
				if(DbUtils.GetInt32Value(result,0) > 0)
				{
					// All of the employee's title rows are deleted before one new row is inserted.
					// The employee is left with exactly this title, awarded on the job's start
					// date.
					sql = "DELETE HM_EM_Speciality_Employee Where EM_ID = ?";
                    DbUtils.RunCommand(sql,DbUtils.MakeGuidInParam("",emID));
                    sql = "Insert into HM_EM_Speciality_Employee(EM_ID,SpecialityID,AwardDate) values(?,?,?)";
					DbUtils.RunCommand(sql,
						DbUtils.MakeGuidInParam("",emID),
						DbUtils.MakeGuidInParam("",this.trans.B_JobTitleID),
						DbUtils.MakeDateTimeInParam("",DateTime.Parse(approveDate)));
				}
			}
			#endregion

			#region 职级变化
			// Level is updated whenever the employee moves into the new unit (inUnit 1). When the
			// employee stays in the old unit (inUnit 0), it is updated only if both positions
			// share the same Job ID. Any other inUnit value skips it.
			if(inUnit == 1 || (inUnit == 0 && jobLevelIDA == jobLevelIDB))
			{
                // An empty string, not Guid.Empty, is passed when the record has no target level.
                string jobLevelB = string.Empty;
				if(trans.B_JobLevelID != Guid.Empty)
				{
                    jobLevelB = trans.B_JobLevelID.ToString();
				}
				UpdateEmpJobLevelInfo(emID, jobLevelB);
			}
			#endregion

            //保存记录
			HistoryControl history = new HistoryControl(HistoryControl.TransferOutType,transferId,emID);
			// Saves a history entry keyed by the record ID and the employee. RecordEmp then stores
			// the employee snapshot with the ID card number, or the passport when the ID card
			// number is null or empty.
			history.Save();
            string empIDCardID;
            empIDCardID = emp.IDCardID;
            if (empIDCardID == null || empIDCardID.Length == 0)
                empIDCardID =emp.Passport;
            Guid operatorID;
            // An empty operator part in the job arguments becomes Guid.Empty here.
            string operatorStr = GetStringFromArgs(job.ArgsString, "操作人");
            if (operatorStr == null || operatorStr.Length == 0)
                operatorID = Guid.Empty;
            else
                operatorID = new Guid(operatorStr);
            history.RecordEmp(emID, empIDCardID, HistoryControl.TransferOutType, operatorID);

            //同步工资
            SalarySyncJob salaryJob = new SalarySyncJob();
            // Queues a salary sync for this affair. Its start time is the record's
            // PaEffectiveDate, not the job's run time, and its language comes from argument index
            // 2.
            salaryJob.AffairID = trans.ID;
            salaryJob.SynObjID = emID;
            salaryJob.Language = GetStringFromArgs(job.ArgsString, "#");
            salaryJob.OpType = AffairOperationType.TransferOut;
            salaryJob.StartTime = trans.PaEffectiveDate;
            salaryJob.SyncType = SalarySyncType.Affair;
            SynchronizeSalaryAffair salaryAffair = new SynchronizeSalaryAffair();
            salaryAffair.AddSalaryJobAfterAffair(salaryJob);
		}

		/// <summary>
		/// 职位变化执行
		/// </summary>
		/// <param name="job"></param>
		/// <param name="inUnit"></param>
		private void ExecutePositionChange(JobEntry job,int inUnit)
		{
            // Records the old-to-new position change through EmployeeRecorder, stamped with the
            // job's operator and language. It depends on trans already being loaded by
            // SaveWithTrans.
            EmployeeRecorder history = new EmployeeRecorder();
			history.CurrentLanguage = GetStringFromArgs(job.ArgsString,"#");
			history.OperatorID = new Guid(GetStringFromArgs(job.ArgsString,"操作人"));
			Employee emp = Employee.GetEmployee(trans.EM_ID);
			// A missing employee skips only this recording; SaveWithTrans continues with its table
			// writes.
			if(emp == null)
			{
				return;
			}

			Position positionA = Position.GetPosition(trans.A_PositionID);//原职位相关信息
			Position positionB = Position.GetPosition(trans.B_PositionID);

			// The effective date is the job's start date with the time cut off.
			history.TakeEffectDate = DateTime.Parse(job.StartAtTime.ToString("yyyy-MM-dd"));

			// inUnit is passed through unchanged, and the change label is localized in the job's
			// language, defaulting to zh-chs.
			history.ChangeTransferPosition(emp,positionA,positionB,inUnit,HRResource.GetResource("借调调出","009004025857",GetStringFromArgs(job.ArgsString,"#")));
			history.Record();
		}
		#endregion

		#region 重写工作流方法
		//启动审批流程
		public override void Handle(ProcessInstance processIns, IProcessData data)
		{
            //产生内部交易ID。
            Guid transferoutid = processIns.Id;
            //创建schedule工作执行器。
            SimpleSchedulerService schedule = SimpleSchedulerService.Instance;
            // Queues the job for the planned effective date and writes the record under the same
            // ID, processIns.Id. The job can therefore find the record through argument index 1.
            // The record is written with IsValidStatus 0 and IsTransferIn 0.
            schedule.AddJob(GetJobEntry(processIns, transferoutid));

            // 处理记录临时生效
            HandlerTemp(processIns, data, transferoutid);

			// The employee is read again from the form only for the log line, which shows name and
			// code.
			ProcessFormKeyData keyDataEmp = GetKeyData(processIns.ProcessId, "借调对象");			
			Guid empId = data.GetID(keyDataEmp);
			Employee emp = Employee.GetEmployee(empId);

			//记录日志
			LogProxy.Info("HRC00018",string.Format(HRResource.GetResource("申请借调调出：{0}({1})","009004054768"),emp.Name,emp.Code));
		}

        /// <summary>
        /// Same steps as the two-argument overload, except that the job's operator is the user
        /// resolved from userAccount instead of CurrentUser.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            //产生内部交易ID。
            Guid transferoutid = processIns.Id;
            //创建schedule工作执行器。
            SimpleSchedulerService schedule = SimpleSchedulerService.Instance;
            schedule.AddJob(GetJobEntry(processIns, userAccount, transferoutid));

            // 处理记录临时生效
            HandlerTemp(processIns, data, transferoutid);

            ProcessFormKeyData keyDataEmp = GetKeyData(processIns.ProcessId, "借调对象");
            Guid empId = data.GetID(keyDataEmp);
            Employee emp = Employee.GetEmployee(empId);

            //记录日志
            LogProxy.Info("HRC00018", string.Format(HRResource.GetResource("申请借调调出：{0}({1})", "009004054768"), emp.Name, emp.Code));
        }

		/// <summary>
		/// Differs from the other overloads in three ways: the record ID is pId, the row is written
		/// by TempSaveData, and the temporary headcount deltas are added now with isAudit false.
		/// SaveWithTrans later removes those deltas when it inserts the B membership row.
		/// </summary>
		public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
		{
            SimpleSchedulerService schedule = SimpleSchedulerService.Instance;
            schedule.AddJob(GetJobEntry(processIns, pId));

            // The record is written before the deltas are added, so a failing insert stops the
            // call before any count changes.
            TempSaveData(processIns, data, pId);

			ProcessFormKeyData keyDataEmp = GetKeyData(processIns.ProcessId, "借调对象");
			SaveRefEmpInfo(data.GetID(keyDataEmp),processIns.ProcessId,processIns.Id,data);

			ProcessFormKeyData keyDataPositionA = GetKeyData(processIns.ProcessId, "借调前的职位");
			ProcessFormKeyData keyDataPositionB = GetKeyData(processIns.ProcessId, "借调后的职位");

			// int.Parse throws on a missing or non-numeric field, so all three flags must hold
			// integer text. DoCheckData requires 0 or 1.
			int inUnit = int.Parse(data.GetString(GetKeyData(processIns.ProcessId, "借调后从属组织单元")));
			int IsNoneUnitCount = int.Parse(data.GetString(GetKeyData(processIns.ProcessId,"是否占非所属组织单元人数")));
			int IsNoneUnitPosSetting = int.Parse(data.GetString(GetKeyData(processIns.ProcessId,"是否占非所属组织单元职位编制")));

			Guid positionIDA = data.GetID(keyDataPositionA );
			Guid positionIDB = data.GetID(keyDataPositionB);

			EmployeeWorkInfo info = new EmployeeWorkInfo(data.GetID(keyDataEmp));
			bool isInPosNum = info.ISInPositionNumber;

			// Adds the forward deltas computed by UpdateEmpContInfo; the executed job applies the
			// same deltas negated.
			UpdateEmpContInfo(positionIDA,positionIDB,isInPosNum,inUnit,IsNoneUnitPosSetting,IsNoneUnitCount,false);
			Guid empId = data.GetID(keyDataEmp);
			Employee emp = Employee.GetEmployee(empId);
            //记录日志
            LogProxy.Info("HRC00018", string.Format(HRResource.GetResource("申请借调调出：{0}({1})", "009004054768"), emp.Name, emp.Code));
		}

        //2.加临时生效需要增加生效日期
        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // Runs DeleteBusinissData with the instance ID before inserting. The new row itself
            // uses pId as its ID.
            DeleteBusinissData(processIns.Id);
            // Carries 35 positional parameters. ReckonDate and LeaveDate are spliced in through
            // {0} and {1} as literals, and IsValidStatus and IsTransferIn are fixed at 0 so the
            // job and DoCheckData treat the row as pending.
            string sql = @"
			INSERT INTO Wf_biz_TransferOutInfo
				(ID, EM_ID, EmployeeName, 
					A_UnitID, A_UnitName, A_PositionID,A_PositionName,A_JobID, A_JobName, 
					A_JobLevelID, A_JobLevelName,  A_JobTitleID, A_JobTitleName,A_Salary,
					B_UnitID, B_UnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_JobTitleID,B_JobTitleName,B_Salary,
				TransferOutUnit, TransferOutType, TransferOutReason, TransferOutIdea, TransferOutDate,
                ApplicationDate,ApproveDate,FPAEffectiveDate,IsNoneUnitCount,IsNoneUnitPosSetting,ReckonDate,LeaveDate,IsValidStatus,IsTransferIn)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?,?,?,?,?, {0},{1},0,0)";
            try
            {
                ProcessFormKeyData keyDataEmp = GetKeyData(processIns.ProcessId, "借调对象");
                ProcessFormKeyData keyDataPositionB = GetKeyData(processIns.ProcessId, "借调后的职位");
                ProcessFormKeyData keyDataJB = GetKeyData(processIns.ProcessId, "借调后的职称");
                ProcessFormKeyData keyDataPositionA = GetKeyData(processIns.ProcessId, "借调前的职位");
                ProcessFormKeyData keyDataJA = GetKeyData(processIns.ProcessId, "借调前的职称");

                ProcessFormKeyData keyDataJLB = GetKeyData(processIns.ProcessId, "借调后的职级");
                ProcessFormKeyData keyDataJLA = GetKeyData(processIns.ProcessId, "借调前的职级");

                OrganizationalUnit orgB;
                OrganizationalUnit orgA;
                Job jobB;
                Job jobA;
                orgB = this.GetOrgUnit(keyDataPositionB, data, out jobB);
                orgA = this.GetOrgUnit(keyDataPositionA, data, out jobA);

                // An empty or missing salary text is stored as 0. Non-numeric text makes
                // decimal.Parse throw.
                string txt_oldsalary = data.GetString(GetKeyData(processIns.ProcessId, "借调前的薪资"));
                IDbDataParameter oldsalary;
                if (IsNotNull(txt_oldsalary))
                {
                    oldsalary = DbUtils.MakeDecimalInParam("", decimal.Parse(txt_oldsalary));
                }
                else
                {
                    oldsalary = DbUtils.MakeDecimalInParam("", new decimal(0));
                }
                string txt_salary = data.GetString(GetKeyData(processIns.ProcessId, "借调后的薪资"));
                IDbDataParameter salary;
                if (IsNotNull(txt_salary))
                {
                    salary = DbUtils.MakeDecimalInParam("", decimal.Parse(txt_salary));
                }
                else
                {
                    salary = DbUtils.MakeDecimalInParam("", new decimal(0));
                }
                DateTime applicationdate;
                // For a ProcessFormData source, the application date is the instance's creation
                // time. Otherwise it comes from the temp value "申请日期" and must be parseable.
                if (data is ProcessFormData)
                {
                    applicationdate = processIns.CreationTime;
                }
                else
                {
                    applicationdate = DateTime.Parse(data.GetTempValue("申请日期"));
                }
                string potenetialenterdate = data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"));
                if (IsNotNull(potenetialenterdate))
                {


                    // The planned report date becomes a quoted yyyy-MM-dd literal built with the
                    // invariant culture, so the text does not depend on the server's locale. When
                    // the field is empty it becomes the bare word null, which the SQL stores as
                    // NULL.
                    potenetialenterdate = "'" + DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"))).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "'";
                }
                else
                {
                    potenetialenterdate = "null";
                }
                string potenetialleavedate = data.GetString(GetKeyData(processIns.ProcessId, "拟借调结束日期"));
                if (IsNotNull(potenetialleavedate))
                {


                    potenetialleavedate = "'" + DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟借调结束日期"))).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "'";
                }
                else
                {
                    potenetialleavedate = "null";
                }
                // Replaces {0} and {1} with the two literals or null. This is the only part of the
                // statement that is not parameterized.
                sql = string.Format(sql, potenetialenterdate, potenetialleavedate);
                ProcessFormKeyData keyData = GetKeyData(processIns.ProcessId, "借调后从属组织单元");
                string tempin = data.GetString(keyData);
                string empcount = data.GetString(GetKeyData(processIns.ProcessId, "是否占非所属组织单元人数"));
                string posset = data.GetString(GetKeyData(processIns.ProcessId, "是否占非所属组织单元职位编制"));
                // All three unit flags must be present before anything is inserted. A missing one
                // throws the localized message.
                if (tempin == null || empcount == null || posset == null)
                {
                    throw new Exception(HRResource.GetResource("借调后从属组织单元、是否占非所属组织单元人数、是否占非所属组织单元职位编制不能为空", "009004025856"));
                }

                // The employee name, original unit name and original position name are kept in the
                // base-class fields alongside the insert.
                m_employeeName = data.GetString(keyDataEmp);
                m_employeeUnitName = orgA != null ? orgA.Name : null;
                m_employeePositionName = data.GetString(keyDataPositionA);
                // Parameter order must match the column list. TransferOutDate comes from the
                // planned effective date, ApproveDate is DateTime.Now, and FPAEffectiveDate is the
                // salary-sync date from GetSynPaDate.
                DbUtils.RunCommand(sql
                    , DbUtils.MakeGuidInParam("Id", pId)//id
                    , DbUtils.MakeGuidInParam("em_id", data.GetID(keyDataEmp))
                    , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyDataEmp), 50)
                    , DbUtils.MakeGuidInParam("", orgA != null ? orgA.ID : Guid.Empty)
                    , DbUtils.MakeNVarCharInParam("", orgA != null ? orgA.Name : null, 50)//原单位
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataPositionA))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataPositionA), 50)//原职位
                    , DbUtils.MakeGuidInParam("", jobA != null ? jobA.ID : Guid.Empty)
                    , DbUtils.MakeNVarCharInParam("", jobA != null ? jobA.Name : null, 50)
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataJLA))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJLA), 50)
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataJA))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJA), 50)
                    , oldsalary
                    , DbUtils.MakeGuidInParam("", orgB != null ? orgB.ID : Guid.Empty)
                    , DbUtils.MakeNVarCharInParam("", orgB != null ? orgB.Name : null, 50)//新单位
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataPositionB))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataPositionB), 50)//新职位
                    , DbUtils.MakeGuidInParam("", jobB != null ? jobB.ID : Guid.Empty)
                    , DbUtils.MakeNVarCharInParam("", jobB != null ? jobB.Name : null, 50)
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataJLB))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJLB), 50)
                    , DbUtils.MakeGuidInParam("", data.GetID(keyDataJB))
                    , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJB), 50)
                    , salary
                    , DbUtils.MakeInt16InParam("", short.Parse(tempin))
                    , DbUtils.MakeGuidInParam("", data.GetID(GetKeyData(processIns.ProcessId, "借调类型")))
                    , DbUtils.MakeTextInParam("", GetKeyData(processIns.ProcessId, "借调原因") == null ? null : data.GetString(GetKeyData(processIns.ProcessId, "借调原因")))
                    , DbUtils.MakeTextInParam("", GetKeyData(processIns.ProcessId, "主管领导意见") == null ? null : data.GetString(GetKeyData(processIns.ProcessId, "主管领导意见")))
                    , DbUtils.MakeDateTimeInParam("", DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟生效日期"))))//拟生效日
                    , DbUtils.MakeDateTimeInParam("BeginTime", applicationdate)//bos添加创建日期
                    , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                    , DbUtils.MakeDateTimeInParam("", GetSynPaDate(processIns.ProcessId, data, "拟生效日期"))
                    , DbUtils.MakeInt16InParam("", short.Parse(empcount))
                    , DbUtils.MakeInt16InParam("", short.Parse(posset))
                    );
                // Custom form fields are stored under pId, the same ID as the row.
                this.SaveUserField(pId, processIns.ProcessId, data);//自定义字段
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 暂存记录（已审批成功）
        /// </summary>
        /// <param name="processIns"></param>
        /// <param name="data"></param>
        /// <param name="newid"></param>
        private void HandlerTemp(ProcessInstance processIns, IProcessData data, Guid newid)
        {
            // Writes the same row as TempSaveData, with four differences. Fields are looked up
            // through processIns.Definition, and empty salaries use the single-argument
            // MakeDecimalInParam. The unit flags go straight into short.Parse without the null
            // pre-check, and neither custom fields nor base-class name fields are saved.
            DeleteBusinissData(processIns.Id);
            string sql = @"
			INSERT INTO Wf_biz_TransferOutInfo
				(ID, EM_ID, EmployeeName, 
					A_UnitID, A_UnitName, A_PositionID,A_PositionName,A_JobID, A_JobName, 
					A_JobLevelID, A_JobLevelName,  A_JobTitleID, A_JobTitleName,A_Salary,
					B_UnitID, B_UnitName,B_PositionID, B_PositionName, B_JobID, B_JobName,
					B_JobLevelID, B_JobLevelName, B_JobTitleID,B_JobTitleName,B_Salary,
				TransferOutUnit, TransferOutType, TransferOutReason, TransferOutIdea, TransferOutDate,
                ApplicationDate,ApproveDate,FPAEffectiveDate,IsNoneUnitCount,IsNoneUnitPosSetting,ReckonDate,LeaveDate,IsValidStatus,IsTransferIn)
			VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?,?, ?, ?, ?, ?, ?,?,?, ?, ?, ?,?,{0},{1},0,0)";
			Process process = processIns.Definition;

			ProcessFormKeyData keyDataEmp = GetKeyData(process, "借调对象");
			ProcessFormKeyData keyDataPositionB = GetKeyData(process, "借调后的职位");
			ProcessFormKeyData keyDataJB = GetKeyData(process, "借调后的职称");
			ProcessFormKeyData keyDataPositionA = GetKeyData(process, "借调前的职位");
			ProcessFormKeyData keyDataJA = GetKeyData(process, "借调前的职称");

			ProcessFormKeyData keyDataJLB = GetKeyData(process, "借调后的职级");
			ProcessFormKeyData keyDataJLA = GetKeyData(process, "借调前的职级");

			OrganizationalUnit orgB;
			OrganizationalUnit orgA;
			Job jobB;
			Job jobA;
			orgB = this.GetOrgUnit(keyDataPositionB,data,out jobB);
			orgA = this.GetOrgUnit(keyDataPositionA,data,out jobA);

			string txt_oldsalary = data.GetString(GetKeyData(process, "借调前的薪资"));
			IDbDataParameter oldsalary;
			if(IsNotNull(txt_oldsalary))
			{
				oldsalary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(txt_oldsalary));
			}
			else
			{
				 oldsalary = DbUtils.MakeDecimalInParam(string.Empty);
			}
			string txt_salary = data.GetString(GetKeyData(process,"借调后的薪资"));
			IDbDataParameter salary;
			if(IsNotNull(txt_salary))
			{
				salary = DbUtils.MakeDecimalInParam("PositionName", decimal.Parse(txt_salary));
			}
			else
			{
				salary = DbUtils.MakeDecimalInParam(string.Empty);
			}
			DateTime applicationdate;
			if(data is ProcessFormData)
			{
				applicationdate = processIns.CreationTime;
			}
			else
			{
				applicationdate = DateTime.Parse(data.GetTempValue("申请日期"));
			}
			string potenetialenterdate = data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"));
			if(IsNotNull(potenetialenterdate))
			{
				potenetialenterdate = "'"+DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟报到日期"))).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)+"'";
			}
			else
			{
				 potenetialenterdate = "null";
			}
			string potenetialleavedate = data.GetString(GetKeyData(processIns.ProcessId, "拟借调结束日期"));
			if(IsNotNull(potenetialleavedate))
			{
				potenetialleavedate = "'"+DateTime.Parse(data.GetString(GetKeyData(processIns.ProcessId, "拟借调结束日期"))).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)+"'";
			}
			else
			{
				potenetialleavedate = "null";
			}
			// Same literal splicing as TempSaveData: quoted invariant yyyy-MM-dd dates or null.
			sql = string.Format(sql,potenetialenterdate,potenetialleavedate);
            // The ID is newid, which Handle sets to the process instance ID, and the scheduled job
            // reads back that same ID.
            DbUtils.RunCommand(sql
                                , DbUtils.MakeGuidInParam("Id", newid)//id
                                , DbUtils.MakeGuidInParam("em_id", data.GetID(keyDataEmp))
                                , DbUtils.MakeNVarCharInParam("EmplyeeName", data.GetString(keyDataEmp), 50)
                                , DbUtils.MakeGuidInParam("", orgA != null ? orgA.ID : Guid.Empty)
                                , DbUtils.MakeNVarCharInParam("", orgA != null ? orgA.Name : null, 50)//原单位
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataPositionA))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataPositionA), 50)//原职位
                                , DbUtils.MakeGuidInParam("", jobA != null ? jobA.ID : Guid.Empty)
                                , DbUtils.MakeNVarCharInParam("", jobA != null ? jobA.Name : null, 50)
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataJLA))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJLA), 50)
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataJA))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJA), 50)
                                , oldsalary
                                , DbUtils.MakeGuidInParam("", orgB != null ? orgB.ID : Guid.Empty)
                                , DbUtils.MakeNVarCharInParam("", orgB != null ? orgB.Name : null, 50)//新单位
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataPositionB))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataPositionB), 50)//新职位
                                , DbUtils.MakeGuidInParam("", jobB != null ? jobB.ID : Guid.Empty)
                                , DbUtils.MakeNVarCharInParam("", jobB != null ? jobB.Name : null, 50)
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataJLB))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJLB), 50)
                                , DbUtils.MakeGuidInParam("", data.GetID(keyDataJB))
                                , DbUtils.MakeNVarCharInParam("", data.GetString(keyDataJB), 50)
                                , salary
                                , DbUtils.MakeInt16InParam("", short.Parse(data.GetString(GetKeyData(process, "借调后从属组织单元"))))
                                , DbUtils.MakeGuidInParam("", data.GetID(GetKeyData(process, "借调类型")))
                                , DbUtils.MakeTextInParam("", GetKeyData(process, "借调原因") == null ? null : data.GetString(GetKeyData(process, "借调原因")))
                                , DbUtils.MakeTextInParam("", GetKeyData(process, "主管领导意见") == null ? null : data.GetString(GetKeyData(process, "主管领导意见")))
                                , DbUtils.MakeDateTimeInParam("", DateTime.Parse(data.GetString(GetKeyData(process, "拟生效日期"))))//拟生效日
                                , DbUtils.MakeDateTimeInParam("BeginTime", applicationdate)//bos添加创建日期
                                , DbUtils.MakeDateTimeInParam("BeginTime", DateTime.Now)
                                 , DbUtils.MakeDateTimeInParam("", GetSynPaDate(process.Id, data, "拟生效日期"))
                                , DbUtils.MakeInt16InParam("", short.Parse(data.GetString(GetKeyData(process, "是否占非所属组织单元人数"))))
                                , DbUtils.MakeInt16InParam("", short.Parse(data.GetString(GetKeyData(process, "是否占非所属组织单元职位编制"))))
                                );
		}
		#endregion

		/// <summary>
		/// Checks run in this order: both positions present, no other pending secondment or
		/// redeployment, headcount room in the affected positions, secondment type present, and a
		/// sync date not before the effective date. The first failure returns false with its
		/// message.
		/// </summary>
		public override bool DoCheckData(Guid processId, IProcessData data, out string message)
		{
			Guid positionIdA = data.GetID(GetKeyData(processId, "借调前的职位"));
			if(Guid.Empty == positionIdA)
			{
				message = HRResource.GetResource("借调前的职位不能为空","009004052397");
				return false;
			}
			Guid positionIdB = data.GetID(GetKeyData(processId, "借调后的职位"));
			if(Guid.Empty == positionIdB)
			{
				message = HRResource.GetResource("借调后的职位不能为空","009004052398");
				return false;
			}
			ProcessFormKeyData keyDataEmp = GetKeyData(processId, "借调对象");			
            Employee emp = new Employee(data.GetID(keyDataEmp));
			
			#region
			
			string sql = "";
			object o;
            // A null ProcessInstance means a new application. When one exists, its own row is
            // excluded, so resubmitting the same request does not block itself. All rows with
            // IsTransferIn 0 are counted, whatever their IsValidStatus.
            if (data.ProcessInstance == null)
            {
			    //转入不检查
                sql = "select count(1) from Wf_biz_TransferOutInfo where IsTransferIn = 0 and EM_ID = ?";
                o = DbUtils.RunScalarCommand(sql, DbUtils.MakeGuidInParam("", emp.ID));
            }
            else
            {
                //只要拉取过的异动转入异动申请就不能再发起申请了。
                sql = "select count(1) from Wf_biz_TransferOutInfo where IsTransferIn = 0 and EM_ID = ? and ID <> ?";
                o = DbUtils.RunScalarCommand(sql,
                    DbUtils.MakeGuidInParam("", emp.ID),
                    DbUtils.MakeGuidInParam("", data.ProcessInstance.Id));
            }

			int i = (int)o;
			sql = "select count(*) from wf_biz_redployinfo where isvalidstatus=0 and em_id=?";
			o = DbUtils.RunScalarCommand(sql,
                DbUtils.MakeGuidInParam("",emp.ID));
			// Adds the employee's pending redeployment rows to the count. For example, zero
			// secondment rows plus one pending redeployment gives i = 1, and the request is
			// refused.
			i+= (int) o;

			if(i>0)
			{
				message = HRResource.GetResource("该职员尚有未生效的借调（借出、借回）或异动工作流，不能提交新的借调申请！","009004025853");
				return false;
			}
			#endregion


			//检查编制占用
			try
			{
				// Every exception inside this try is replaced by one localized message about the
				// three flags. That includes parse failures and errors raised by the position
				// checks.
				string isInUnitAddEmpCount = data.GetString(GetKeyData(processId,"是否占非所属组织单元人数"));
				string isInUnitPositionSetting = data.GetString(GetKeyData(processId,"是否占非所属组织单元职位编制"));
				ProcessFormKeyData keyDataC = GetKeyData(processId,"借调后从属组织单元");
				if(keyDataC == null)
				{
					// A missing "借调后从属组织单元" field is turned into the localized flag message by the
					// catch below.
					throw new Exception();
				}
				int inUnit = short.Parse(data.GetString(keyDataC));
				
				message = "";
				// When the employee stays in the old unit (inUnit 0), only position B is checked,
				// using the position-setting flag. Otherwise position A is checked when the
				// employee is not counted in position numbers, and B is checked for this employee;
				// both messages are concatenated.
				if(inUnit == 0)
				{
					message = Position.IsEnableToAddEmp(positionIdB,string.Empty,string.Empty,isInUnitPositionSetting);
				}
				else
				{
					EmployeeWorkInfo info = new EmployeeWorkInfo(data.GetID(keyDataEmp));
					bool isInPosNum = info.ISInPositionNumber;
					if(!isInPosNum)
					{
						message = Position.IsEnableToAddEmp(positionIdA,string.Empty,string.Empty,isInUnitPositionSetting);
					}
					message += Position.IsEnableToAddEmp(positionIdB,data.GetID(keyDataEmp).ToString(),string.Empty,string.Empty);
				}
				// Any non-empty message from the checks rejects the request and leaves that text
				// in message.
				if(message.Length>0)
				{
					return false;
				}
			}
			catch
			{
				throw new Exception(HRResource.GetResource("是否占非所属组织单元人数或是否占非所属组织单元职位编制或借调后从属组织单元不是0或1的整型数据","009004025855"));
			}
			
			#region 检查输入是否完整
			// Whitespace-only input counts as empty.
			string transferType = data.GetString(GetKeyData(processId, "借调类型"));
			if (transferType == null || transferType.Trim() == string.Empty)
			{
				message = HRResource.GetResource("借调类型不能为空","009004025847");
				return false;
			}
			// The salary sync date may not be earlier than the planned effective date. For
			// example, sync on the 5th against an effective date of the 10th fails, while the same
			// day passes.
			DateTime startTime = GetSynPaDate(processId,data,"拟生效日期");
			DateTime potionstart = DateTime.Parse(data.GetString(GetKeyData(processId, "拟生效日期")));

			if(startTime < potionstart)
			{
				message = HRResource.GetResource("同步工资生效日期必须大于等于生效日期！","009004052343");
				return false;
			}
			#endregion
			// On success message is null, not an empty string.
			message = null;
			return true;
		}

		public override Guid GetProcessEmpID(Guid processID,IProcessData data)
		{
			return data.GetID(GetKeyData(processID,"借调对象"));
		}


		public override bool CheckBeforeFormDisplay(Process process, IProcessData data, out string message)
		{
			// Adds no condition before the form is shown.
			message = null;
			return true;
		}

		public override User GetBizObject(ProcessInstance processIns)
		{
			return GetBizObject(processIns,"借调对象");
		}

		public override void DoAfterProcessInsCreated(ProcessInstance processIns)
		{
			
			// Sends the approval task for the new instance before the base class's own handling.
			SendTask(processIns,
				HRResource.GetResource("请审批{0}的借调调出申请！","009004025849", GetBizObjectName(processIns)),
				HRResource.GetResource("借调调出申请!","009004025850"),
				HRResource.GetResource("查看审批","009004025644"));
			base.DoAfterProcessInsCreated(processIns);
		}
		public override void DoAfterProcessInsRestarted(ProcessInstance processIns,ActivityInstance from)
		{

			string mailsubject = HRResource.GetResource("答复：{0}的借调调出申请被打回","009004025851", GetBizObjectName(processIns));
			string mailBody = string.Format(
				GetMessageFrame(),
				GetBizObjectName(processIns)+HRResource.GetResource("的借调调出申请被打回","009004052239"),
				GetRestartUrl(processIns),
				HRResource.GetResource("查看原因","009004025647")
				);
			#region
			Guid processId = processIns.Definition.Id;	
			// Mails go to the receivers configured for the disagree condition, or for the default
			// condition. Only when none are configured does the mail go to the instance's
			// starters.
			ArrayList overReceivers = ProcessOverReceiver.ListReceiversOfProcess(processId,new Conditions[]{Conditions.NoAgree, default(Conditions)});
			if (overReceivers != null && overReceivers.Count > 0)
			{
				foreach(ProcessOverReceiver recv in overReceivers)
				{
					recv.ProcessInstance = processIns;
					recv.SendMessage(mailsubject,mailBody,CurrentUser);
				}
			}
			else
			{
				SendMessage(GetStarters(processIns),mailsubject,mailBody);
			}
			#endregion

		}

		public override void DoAfterProcessComplate(ProcessInstance processIns)
		{
			// The subject names the starter and the employee being seconded.
			string mailsubject = HRResource.GetResource("{0}的关于{1} 的异动申请已审批通过", "009004025852", GetStarter(processIns).EmployeeName, GetBizObjectName(processIns));
			string mailBody = MakeMessageBody(processIns.StartActivityInstance,
				GetBizObjectName(processIns)+HRResource.GetResource("的异动申请已审批通过!","009004025746"),
				HRResource.GetResource("查看结果","009004025651"));
			#region
            Guid processId = processIns.Definition.Id;
			// Same receiver rule as on restart, but for the agree condition.
			ArrayList overReceivers = ProcessOverReceiver.ListReceiversOfProcess(processId,new Conditions[]{Conditions.Agree, default(Conditions)});
			if (overReceivers != null && overReceivers.Count > 0)
			{
				foreach(ProcessOverReceiver recv in overReceivers)
				{
					recv.ProcessInstance = processIns;
					recv.SendMessage(mailsubject,mailBody,CurrentUser);
				}
			}
			else
			{
				SendMessage(GetStarters(processIns),mailsubject,mailBody);
			}
            #endregion
            // Handle runs only after the mails are sent. Through this path, the record is written
            // and the job queued only once the whole approval has passed.
            Handle(processIns, processIns.ProcessData);
		}

		/// <summary>
		/// Each transfer to the next activity sends the same approval task text as instance
		/// creation.
		/// </summary>
		public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
		{
			SendTask(processIns,
				HRResource.GetResource("请审批{0}的借调调出申请！","009004025849", GetBizObjectName(processIns)),
				HRResource.GetResource("借调调出申请!","009004025850"),
				HRResource.GetResource("查看审批","009004025644"));
		}
		#region GetHandleEmpInfo
		/// <summary>
		/// The outputs start as empty strings and any exception is swallowed. If the original
		/// position is empty, for example, GetOrgUnit returns null and org.Name throws: the
		/// employee name is already set, while the unit name and position stay empty.
		/// </summary>
		public override void GetHandleEmpInfo(ProcessInstance processIns,IProcessData data,out string empName,out string empUnitName,out string empPosition)
		{
			empUnitName = string.Empty;
			empName = string.Empty;
			empPosition = string.Empty;
			try
			{
				ProcessFormKeyData key = GetKeyData(processIns.ProcessId,"借调前的职位");
				Job job;
				OrganizationalUnit org = GetOrgUnit(key,data,out job);
				empName = data.GetString(GetKeyData(processIns.ProcessId,"借调对象"));
				empUnitName = org.Name;
				empPosition = data.GetString(key);
			}
			catch{}
		}
		#endregion
		#region JobEntry

        /// <summary>
        /// The job's run time is the parsed planned effective date. GetType passes this handler's
        /// runtime class along with the comma-separated arguments.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, Guid transferoutid)
		{
            IProcessData data = processIns.ProcessData;
			DateTime startTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(processIns.ProcessId, "拟生效日期")));
            return new JobEntry(startTime, GetType(), MakeJobEntryArgs(data, processIns.ProcessId, transferoutid));
		}

		/// <summary>
		/// Returns the position's unit and hands back its Job through job. An empty position ID
		/// yields null for both instead of a lookup.
		/// </summary>
		private OrganizationalUnit GetOrgUnit(ProcessFormKeyData keyData,IProcessData data,out Job job)
		{
			Guid positionId = data.GetID(keyData);
			
			if(positionId == Guid.Empty)
			{
				job = null;
				return null;
			}
			
			Position p = Position.GetPosition(positionId);
			job = p.Job;
			return p.OrganizationalUnit;
		}

		/// <summary>
		/// Appends the field's ID text followed by a comma.
		/// </summary>
		private void AddArgs(StringBuilder args,IProcessData data,Guid processId,string name)
		{
			args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(processId,name)));
			args.Append(',');
		}

		/// <summary>
		/// With base64 set, the text is UTF-8 encoded to Base64, whose alphabet has no comma, so
		/// free text cannot break a Split(',') on the argument string. A null value is encoded as
		/// an empty string.
		/// </summary>
		private void AddArgs(StringBuilder args,IProcessData data,Guid processId,string name,bool base64)
		{
			string s;
			if(base64)
			{
                string str = data.GetString(ProcessFormKeyData.GetInstance(processId, name));

                if (str == null)
                    str = string.Empty;

                s = Convert.ToBase64String(new UTF8Encoding().GetBytes(str));
			}
			else
			{
				 // Without base64, the raw text is appended as is, so any comma inside it would
				 // add an extra part when the string is split.
				 s = data.GetString(ProcessFormKeyData.GetInstance(processId,name));
			}
			args.Append(s);
			args.Append(',');
		}

		private void AddArgs(StringBuilder args,IProcessData data,Process process,string name)
		{
			args.Append(data.GetStringID(ProcessFormKeyData.GetInstance(process,name)));
			args.Append(',');
		}

		private void AddArgs(StringBuilder args,IProcessData data,Process process,string name,bool base64)
		{
			string s;
			if(base64)
			{
                string str = data.GetString(ProcessFormKeyData.GetInstance(process, name));

                if (str == null)
                    str = string.Empty;

                s = Convert.ToBase64String(new UTF8Encoding().GetBytes(str));
			}
			else
			{
				 s = data.GetString(ProcessFormKeyData.GetInstance(process,name));
			}
			args.Append(s);
			args.Append(',');
		}

		#region 重载方法
        /// <summary>
        /// Same as the other GetJobEntry overload, but it reads fields through the process
        /// definition and takes the operator from userAccount.
        /// </summary>
        private JobEntry GetJobEntry(ProcessInstance processIns, string userAccount, Guid transferoutid)
		{
            Process process = processIns.Definition;
            IProcessData data = processIns.ProcessData;
			DateTime startTime = DateTime.Parse(data.GetString(ProcessFormKeyData.GetInstance(process, "拟生效日期")));
            return new JobEntry(startTime, GetType(), MakeJobEntryArgs(data, process, userAccount, transferoutid));
		}

		/// <summary>
		/// Builds "operator,recordId,language", the layout that GetStringFromArgs reads by index 0,
		/// 1 and 2. data and process are not used in building it.
		/// </summary>
		private string MakeJobEntryArgs(IProcessData data,Process process,string userAccount, Guid transferoutid)
		{
			StringBuilder args = new StringBuilder() ;
			args.Append(GUIUser(userAccount).ID.ToString()) ;
			args.Append(',') ;

            args.Append(transferoutid.ToString());
            args.Append(',');

			args.Append(CurrentLanguage);

			return args.ToString();
		}

		#endregion

		/// <summary>
		/// Same layout as the userAccount overload, with CurrentUser as the operator.
		/// </summary>
		private string MakeJobEntryArgs(IProcessData data,Guid processId,Guid transferoutid)
		{
			StringBuilder args = new StringBuilder() ;
			args.Append(CurrentUser.ID.ToString()) ;
            args.Append(',');
            args.Append(transferoutid.ToString());
            args.Append(',');
			args.Append(CurrentLanguage);
			return args.ToString();
		}

		/// <summary>
		/// Splits on every comma and maps names to positions. For example, "opId,recId," gives
		/// "opId" for "操作人", "recId" for "transferid", and "zh-chs" for "#" because the third part
		/// is empty. Any other name returns null.
		/// </summary>
		private string GetStringFromArgs(string argsString,string argName)
		{
			string[] args = argsString.Split(',');
			switch(argName)
			{
			case "操作人":
				// Index 0 is read without a length check, which is safe because Split always
				// returns at least one element.
				return args[0];
			case "transferid":
				// Throws IndexOutOfRangeException when the string has no comma.
				return args[1];
			case "#":
				if(args.Length>=3 && args[2] != null && args[2] != "")
				{
					return args[2];
				}
				// Default language when the third part is missing or empty.
				return "zh-chs";
			default:
				return null;
			}
		}
		#endregion

		#region 调动组织单元成员
		//调动组织单元成员
		private void UpdateEmpContInfo(Guid positionida,Guid positionidb,bool isInPosition,int inUnit,int positionCount,int empCount,bool isAudit)
		{
			//更新职位A的信息到临时表

			string sql = @"if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) 
            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
			// Ensures each position has one ORG_Position_EmpCountChangeInfo row before the
			// additive updates below. Without it those updates would match nothing.
			DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("",positionida),
                DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                DbUtils.MakeGuidInParam("",positionida));

			
			sql = @"if not exists(select id from ORG_Position_EmpCountChangeInfo where positionid=?) 
            insert into ORG_Position_EmpCountChangeInfo(id,positionid) values(?,?)";
			DbUtils.RunCommand(sql,
                DbUtils.MakeGuidInParam("",positionidb),
                DbUtils.MakeGuidInParam("",Guid.NewGuid()),
                DbUtils.MakeGuidInParam("",positionidb));

			// The first two deltas go to position A's transfer-out columns and the last two to
			// position B's transfer-in columns. Callers pass IsNoneUnitPosSetting as positionCount
			// and IsNoneUnitCount as empCount.
			int tempEmpCount = 0;//临时职位编制
			int tempAddEmpCount = 0;//临时职位占员数
			int tempNewEmpCount = 0;//临时职位编制
			int tempNAddEmpCount = 0;//临时职位占员数
			
			// A's position-setting delta applies only when inUnit is 1. It is +1 when the employee
			// is counted in position numbers and positionCount is 0, −1 when not counted and
			// positionCount is 1, and 0 otherwise.
			if(inUnit == 1)
			{
				if(isInPosition && positionCount == 0)
				{
					tempEmpCount =1;
				}
				else
				{
					if(!isInPosition && positionCount == 1)
					{
						tempEmpCount = - 1;
					}
				}
			}
			else
			{
				tempEmpCount = 0;
			}
			
			// A's headcount delta is +1 only when inUnit is 1 and empCount is 0.
			if(inUnit == 1)
			{
				if(empCount == 0)
				{
					tempAddEmpCount = 1;
				}
			}
			else
			{
				tempAddEmpCount = 0;
			}

			// isAudit flips the signs, so the call made when the job applies the change cancels
			// the call made at save time. For example, a +1/+1 delta on save becomes −1/−1 on
			// apply.
			if(isAudit)
			{
				tempEmpCount = -tempEmpCount;
				tempAddEmpCount = - tempAddEmpCount;
			}
			

			// Adds A's position-setting delta to tempTransOutInNumberOwner and its headcount delta
			// to tempTransOutOwner.
			sql = "update ORG_Position_EmpCountChangeInfo set tempTransOutInNumberOwner=tempTransOutInNumberOwner + ?,tempTransOutOwner=tempTransOutOwner + ? where positionid=?";
			DbUtils.RunCommand(sql,
                DbUtils.MakeInt32InParam("",tempEmpCount),
                DbUtils.MakeInt32InParam("",tempAddEmpCount),
                DbUtils.MakeGuidInParam("",positionida));
			
			// B's position-setting delta is 1 when inUnit is 1 and the employee is counted in
			// position numbers. When inUnit is not 1, it is 1 when positionCount is 1.
			if(inUnit == 1)
			{
				if(isInPosition)
				{
					tempNewEmpCount = 1;
				}
			}
			else
			{
				if(positionCount == 1)
				{
					tempNewEmpCount = 1;
				}
			}

			// B's headcount delta is always 1 when inUnit is 1; otherwise it is 1 only when
			// empCount is 1. For example, inUnit 0 with empCount 0 and positionCount 1 gives B +1
			// position-setting and 0 headcount.
			if(inUnit == 1)
			{
				tempNAddEmpCount = 1;
			}
			else
			{
				if(empCount == 1)
				{
					tempNAddEmpCount = 1;
				}
			}			
			
			if(isAudit)
			{
				tempNewEmpCount  = - tempNewEmpCount ;
				tempNAddEmpCount = - tempNAddEmpCount;
			}

			// Adds B's position-setting delta to tempTransInInNumberOwner and its headcount delta
			// to tempTransInOwner.
			sql = "update ORG_Position_EmpCountChangeInfo set tempTransInInNumberOwner=tempTransInInNumberOwner + ?,tempTransInOwner=tempTransInOwner + ? where positionid=?";
			DbUtils.RunCommand(sql,
                DbUtils.MakeInt32InParam("",tempNewEmpCount),
                DbUtils.MakeInt32InParam("",tempNAddEmpCount),
                DbUtils.MakeGuidInParam("",positionidb));
		}
		#endregion

		/// <summary>
		/// The process does not change the answer; only the field name decides.
		/// </summary>
		public override bool IsNeededKeyData(Process process, ProcessFormKeyData keyData)
		{
			return this.IsNeededKeyData(keyData);
		}

		/// <summary>
		/// Listed fields count as not required and every other field name counts as required. The
		/// list includes levels, titles, salaries, end date, reason, supervisor opinion and sync
		/// date.
		/// </summary>
		public override bool IsNeededKeyData(ProcessFormKeyData keyData)
		{
			switch(keyData.Name)
			{
				case "借调前的职级":
				case "借调前的职称":
				case "借调前的薪资":
				case "借调后的职级":
				case "借调后的职称":
				case "借调后的薪资":
				case "拟借调结束日期":
				case "借调原因":
				case "主管领导意见":
				case "同步工资生效日期":
					return false;
				default :
					return true;
			}
		}
	}
}
