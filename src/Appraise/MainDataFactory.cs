/*
 * Reads and writes rows of BM_Ev_Main, one row per workflow step of an evaluation. Each lookup
 * fills a DataTable through DbInfo, then wraps the first row in MainData or the whole table in
 * MainDataCollection. Each write goes through DbUpdate. CreateMainData inserts under a new Guid
 * and reads that row back. Steps are matched by the activity's id, and Follow orders them within
 * one evaluation.
 */
namespace Kingdee.ERP.HRMS.Appraise {

using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.EvateSystem;

public class MainDataFactory
{
  /// <summary>
  /// Creates the factory on first access and returns that same object afterwards; the public
  /// constructor still allows separate instances.
  /// </summary>
  public static MainDataFactory Instance {
	get { 
		if (_instance == null) {
    	    _instance = new MainDataFactory();		
		}
        return _instance;
	}
  }

  public MainData GetMainData(Guid dataId) {
    string  strSQL =  @"
				SELECT *
					FROM BM_Ev_Main
						WHERE ID = ?
				";
	DataTable dataTable;
	// The ? markers are bound by position, not by name, so the parameter list must follow the
	// order of the markers in the SQL; this holds for every command below.
	new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(strSQL, out dataTable
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", dataId));
	// A missing row gives null rather than an exception, so callers must test the result.
	if (dataTable.Rows.Count <= 0) {
		return null;
	}
	return new MainData(dataTable.Rows[0]);
  }

  public MainData GetMainData(Evaluation evaluation	
	  , Kingdee.ERP.HRMS.Base.Workflow.ActivityInstance activityInstance)
  {
    string  strSQL =  @"
				SELECT *
					FROM BM_Ev_Main
						WHERE EvID = ? AND NodeID = ?
				";
	DataTable dataTable;
	// NodeID is compared with the activity's definition id, the same kind of value CreateMainData
	// stores from activity.Id.
	new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(strSQL, out dataTable
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", evaluation.ID)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("NodeIdD", activityInstance.Definition.Id));
	if (dataTable.Rows.Count <= 0) {
		return null;
	}
	return new MainData(dataTable.Rows[0]);
  }

  public MainData GetMainData(Evaluation evaluation	
	  , int follow)
  {
    string  strSQL =  @"
				SELECT *
					FROM BM_Ev_Main
						WHERE EvID = ? AND Follow = ?
				";
	DataTable dataTable;
	new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(strSQL, out dataTable
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", evaluation.ID)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("Follow", follow));
	// If several rows share this Follow value, only the first returned row is used.
	if (dataTable.Rows.Count <= 0) {
		return null;
	}
	return new MainData(dataTable.Rows[0]);
  }

  public MainDataCollection GetMainDataList(Evaluation evaluation) {
    string  strSQL =  @"
				SELECT *
					FROM BM_Ev_Main
						WHERE EvID = ? 
							ORDER BY Follow
				";
	DataTable dataTable;
	new Kingdee.ERP.HRMS.Data.DbInfo().RunSelectCommand(strSQL, out dataTable
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", evaluation.ID));
	// An evaluation with no rows yields an empty collection, not null; rows come in Follow order,
	// e.g. 1, 2, 3.
	return new MainDataCollection(dataTable);
  }
  
  public void SetStatus(MainData mainData, int status)
  {
    string  strSQL =  @"
				UPDATE BM_Ev_Main
					SET NodeStatus = ?
						WHERE Id = ?
				";
	// Only NodeStatus changes; an id that matches no row raises no error here.
	new Kingdee.ERP.HRMS.Data.DbUpdate().RunCommand(strSQL
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("NodeStatus", status)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("Id", mainData.Id));
  }

  public void SetFlag(MainData mainData, int flag)
  {
    string  strSQL =  @"
				UPDATE BM_Ev_Main
					SET Flag = ?
						WHERE Id = ?
				";
	new Kingdee.ERP.HRMS.Data.DbUpdate().RunCommand(strSQL
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("Flag", flag)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("Id", mainData.Id));
  }

  public MainData CreateMainData(Guid evaluationId, Kingdee.ERP.HRMS.Base.Workflow.Activity activity, Guid actorId 
	, decimal  totalPoint, string comment, string feedback, int follow
	, int nodestatus, int flag)
  {
    string  strSQL =  @"
				INSERT INTO BM_Ev_Main
					(ID, EvID, NodeID, ActorId, TotalPoint, Comment_, 
						Feedback, Follow, NodeStatus, Flag)
					VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)
				";
    // The id is made here rather than by the database, so the same value can be used to read the
    // new row back.
    Guid id = Guid.NewGuid();
	new Kingdee.ERP.HRMS.Data.DbUpdate().RunCommand(strSQL
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", id)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("EvID", evaluationId)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("NodeID", activity.Id)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ActorId", actorId)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeDecimalInParam("", totalPoint)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeLongVarWCharInParam("", comment)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeLongVarWCharInParam("", feedback)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("", follow)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("", nodestatus)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("", flag)
		);
	// The caller gets a MainData built from the stored row rather than from the arguments.
	return GetMainData(id);
  }
  public void UpdateMainData(Guid mainDataId, Guid evaluationId, Kingdee.ERP.HRMS.Base.Workflow.Activity activity, Guid actorId 
	, decimal  totalPoint, string comment, string feedback
	, int nodestatus, int flag)
  {
    string  strSQL =  @"
				UPDATE BM_Ev_Main
					SET EvID = ?, NodeID = ?, ActorId = ?, TotalPoint = ?, 
							Comment_ = ?, Feedback = ?, NodeStatus = ?, 
							Flag = ?
						WHERE (ID = ?)
				";
	// Every column except Follow is rewritten, so the step keeps its place in the order; the ID
	// parameter comes last to match the WHERE marker.
	new Kingdee.ERP.HRMS.Data.DbUpdate().RunCommand(strSQL
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("EvID", evaluationId)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("NodeID", activity.Id)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ActorId", actorId)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeDecimalInParam("", totalPoint)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeLongVarWCharInParam("", comment)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeLongVarWCharInParam("", feedback)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("", nodestatus)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeInt32InParam("", flag)
		, Kingdee.ERP.HRMS.Data.DbUtils.MakeGuidInParam("ID", mainDataId));
  }

  public MainDataFactory(){}

  /// <summary>
  /// Backing field for Instance; null until first access.
  /// </summary>
  private static MainDataFactory _instance;
}

}
