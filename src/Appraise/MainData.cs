/*
 * Holds one scoring record taken from a DataRow: the constructor copies ten columns into private
 * fields and CopyTo writes the same ten columns back under the same names, so a record can be
 * moved into another row unchanged. Scalar properties return the stored fields. Evaluation,
 * ProcessInstance, Activity, ActivityInstance and DetailDatas are looked up anew on every read,
 * and each chain starts from a stored id. SetStatus and SetFlag hand the change to MainDataFactory
 * together with this record.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.EvateSystem;
using Kingdee.ERP.HRMS.Base.Workflow;
namespace Kingdee.ERP.HRMS.Appraise
{
    /// <summary>
    ///  评分主表
    /// </summary>
    public class MainData
    {
        private Guid _id;
        /// <summary>
        /// Used only to find the Evaluation, which in turn supplies the process instance id.
        /// </summary>
        private Guid _evId;
        private Guid _activityId;
        private Guid _actorId;
        private decimal _totalPoint;
        private string _comment;
        private string _feedback;
        private int _follow;
        private int _nodeStatus;
        private int _flag;

        public MainData(DataRow dataRow)
        {
            DbUtils.GetValue(dataRow, "Id", out _id);
            DbUtils.GetValue(dataRow, "EvID", out _evId);
            // The NodeID column feeds the activity id, and CopyTo writes it back under the same
            // column name.
            DbUtils.GetValue(dataRow, "NodeID", out _activityId);
            // ActorId and TotalPoint have no public getters, so they leave this object only
            // through CopyTo.
            DbUtils.GetValue(dataRow, "ActorId", out _actorId);
            DbUtils.GetValue(dataRow, "TotalPoint", out _totalPoint);
            DbUtils.GetValue(dataRow, "Comment_", out _comment);
            DbUtils.GetValue(dataRow, "Feedback", out _feedback);
            DbUtils.GetValue(dataRow, "Follow", out _follow);
            DbUtils.GetValue(dataRow, "NodeStatus", out _nodeStatus);
            DbUtils.GetValue(dataRow, "Flag", out _flag);
        }
        /// <summary>
        /// 历史Id
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
        }
        /// <summary>
        /// 评分节点角色
        /// </summary>
        public Evaluation Evaluation
        {
            get
            {
                return Evaluation.GetEvaluation(_evId);
            }
        }
        /// <summary>
        /// 当前流程
        /// </summary>
        public ProcessInstance ProcessInstance
        {
            get
            {
                // Each read first resolves Evaluation from the stored id, then asks the factory
                // for the process instance it names, so two lookups run per access.
                return ProcessInstanceFactory.Instance.GetProcessInstance(Evaluation.GetProcessInstanceId());
            }
        }
        /// <summary>
        /// 评分节点
        /// </summary>
        public Activity Activity
        {
            get
            {
                // An empty NodeID means the record has no scoring node, and the property returns
                // null instead of calling the factory.
                if (_activityId != Guid.Empty)
                {
                    return ActivityFactory.Instance.GetActivity(_activityId);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 评分节点活动实例
        /// </summary>
        public ActivityInstance ActivityInstance
        {
            get
            {
                // Repeats both the ProcessInstance and Activity lookups on every read, and
                // Activity is null here when NodeID was empty.
                return ProcessInstance.GetActivityInstance(Activity);
            }
        }
        /// <summary>
        /// 详细信息
        /// </summary>
        public DetailDataCollection DetailDatas
        {
            get
            {
                // Passes the record itself rather than its Id, and the list is fetched again on
                // every read.
                return DetailDataFactory.Instance.GetDetailDataList(this);
            }
        }
        /// <summary>
        /// 评语
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }
        }
        /// <summary>
        /// 绩效反馈
        /// </summary>
        public string Feedback
        {
            get
            {
                return _feedback;
            }
        }
        /// <summary>
        /// 节点操作类型（同意、退回等）节点操作类型
        /// </summary>
        public int Status
        {
            get
            {
                return _nodeStatus;
            }
        }
        /// <summary>
        /// （是否自动通过）
        /// </summary>
        public int Flag
        {
            get
            {
                return _flag;
            }
        }
        /// <summary>
        /// 是否跳好功能 -1           表示流程跳转当前节点
        //           0              表示默认跳转
        //           活动节点的ID   表示跳转到当前节点
        /// </summary>
        public int Follow
        {
            get
            {
                return _follow;
            }
        }
        /// <summary>
        /// 更新节点信息
        /// </summary>
        /// <param name="status"></param>
        public void SetStatus(int status)
        {
            // The stored _nodeStatus is not changed here, so Status keeps returning the value read
            // from the row.
            MainDataFactory.Instance.SetStatus(this, status);
        }
        public void SetFlag(int flag)
        {
            MainDataFactory.Instance.SetFlag(this, flag);
        }
        // Writes the row's columns back; EntryCollection.BaseAdd uses it.
        public void CopyTo(DataRow dataRow)
        {
            dataRow["Id"] = _id;
            dataRow["EvID"] = _evId;
            dataRow["NodeID"] = _activityId;
            dataRow["ActorId"] = _actorId;
            dataRow["TotalPoint"] = _totalPoint;
            dataRow["Comment_"] = _comment;
            dataRow["Feedback"] = _feedback;
            dataRow["Follow"] = _follow;
            dataRow["NodeStatus"] = _nodeStatus;
            dataRow["Flag"] = _flag;
        }
    }
}
