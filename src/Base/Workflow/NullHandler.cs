/*
 * Stores and applies workflow data for processes that have no dedicated business handler, using
 * only the process's service table. TempSaveData maps the process data into a DataTable and
 * deletes any stored rows with the same IDs before writing them through that table. The
 * three-argument Handle does that save, then resolves an employee ID from the first process
 * variable of datatype 13 and passes it to SaveRefEmpInfo. The other Handle overloads write the
 * mapped data without the delete step. The DoAfter hooks send approval tasks or result messages;
 * on completion, the data is written as well.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Human;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class NullHandler : DefaultHandler
    {
        /// <summary>
        /// Index returns this value; RecEmploymentHandler uses 15 for the same property.
        /// </summary>
        private static readonly int INDEX = 0;

        public NullHandler() : base() { }
        /// <summary>
        /// Each access returns a new handler, so callers do not share instances.
        /// </summary>
        public override IBizInfoHandler NewInstance
        {
            get { return new NullHandler(); }
        }

        public override int Index
        {
            get { return INDEX; }
        }

        ///<summary>
        ///名称
        ///</summary>
        public override string Name
        {
            get { return "默认处理方式"; }
        }

        ///<summary>
        ///该处理业务对象的原始信息表
        ///</summary>
        public override string TableName
        {
            get { return ""; }
        }

        public override void TempSaveData(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            // The service is looked up by the process id as a string; the service's table decides
            // whether anything gets stored.
            Service service = ServiceFactory.Instance.GetServiceByProcessId(processIns.ProcessId.ToString());

            //如果找不到对应的表 就不做处理
            if (service.Table != null)
            {
                //如果找到对应的表 就把流程数据放到表中
                ProcessDictionaryMapping dictMapping = new ProcessDictionaryMapping(processIns.ProcessId.ToString(), service.Table);
                // PutData receives pId as well as the data and returns the DataTable; its
                // TableName is used below to build the delete statement.
                DataTable dataTable = dictMapping.PutData(data, pId);

                if (dataTable.Rows.Count > 0)
                {
                    // Both placeholders are positional and get the same ID, so an existing row
                    // with that ID is deleted before the table is updated.
                    string s = @"
                        IF EXISTS (SELECT 1 FROM {0} WHERE ID = ?)
                        DELETE FROM {0} WHERE ID = ?";

                    foreach (DataRow dr in dataTable.Rows)
                    {
                        // The DataTable's own name is formatted into the statement; only the ID
                        // goes in as a parameter.
                        string sql = string.Format(s, dataTable.TableName);
                        string id = dr["ID"].ToString();

                        DbUtils.RunCommand(sql, new IDbDataParameter[] { DbUtils.MakeNVarCharInParam("", id, 400), DbUtils.MakeNVarCharInParam("", id, 400) });
                    }

                    // This runs only when at least one row was mapped, after every matching stored
                    // row has been deleted.
                    service.Table.Update(dataTable);
                }
            }
            else
            {
                pId = Guid.Empty;
            }
        }
        public override void Handle(ProcessInstance processIns, IProcessData data, Guid pId)
        {
            #region "转历史记录保存"
            // The data is stored first, so the employee lookup below runs only after the save has
            // finished without an exception.
            this.TempSaveData(processIns, data, pId);
            #endregion
            #region "应用到系统"

            // The query gets names of process variables with datatype 13, and only the first
            // returned row is used. GetProcessEmpID runs the same query.
            string selectSql = "select name from Wf_ProcesseVariants where datatype=13 and ProcessId=?";
            DataTable table;
            // The process id is passed as a 36-character varchar, which is the length of a Guid's
            // default string form.
            DbUtils.RunSelectCommand(selectSql, out table, new IDbDataParameter[] { DbUtils.MakeVarCharInParam("pid",processIns.ProcessId.ToString(),36)});
            if (table != null && table.Rows.Count > 0)
            {
                string name = table.Rows[0][0].ToString();
                if (name != null)
                {
                    // The variable name is turned into a data key, and the ID found under it is
                    // passed on with the process id and the instance id.
                    this.SaveRefEmpInfo(data.GetID(GetKeyData(processIns.ProcessId, name)), processIns.ProcessId, processIns.Id, data);
                }
            }
            #endregion
        }

        /// <summary>
        /// Unlike TempSaveData, the mapping is built from the process definition and takes no pId,
        /// and no rows are deleted before Update.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data)
        {
            Process process = processIns.Definition;
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            Table table = service.Table;

            //如果找不到对应的表 就不做处理

            if (table != null)
            {
                ProcessDictionaryMapping dictMapping = new ProcessDictionaryMapping(process, table);
                DataTable dataTable = dictMapping.PutData(data);
                table.Update(dataTable);
            }
        }
        /// <summary>
        /// Same steps as the two-argument overload.
        /// </summary>
        public override void Handle(ProcessInstance processIns, IProcessData data, string userAccount)
        {
            Process process = processIns.Definition;
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            Table table = service.Table;

            //如果找不到对应的表 就不做处理

            if (table != null)
            {
                ProcessDictionaryMapping dictMapping = new ProcessDictionaryMapping(process, table);
                DataTable dataTable = dictMapping.PutData(data);
                table.Update(dataTable);
            }
        }

        public override void DoAfterProcessInsCreated(ProcessInstance processIns)
        {
            // The task subject is built from resource strings, the business object's name and the
            // service name. The base hook runs after the task is sent.
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + HRResource.GetResource(" 的", "009004025703") + service.Name, service.Name, HRResource.GetResource("查看", "009004025669"));
            base.DoAfterProcessInsCreated(processIns);
        }

        public override void DoAfterProcessInsRestarted(ProcessInstance processIns, ActivityInstance from)
        {
            string mailBody = "";
            string msgBody = "";
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            // A message goes to the NoAgree condition and a link to the restart page goes to the
            // mail frame.
            msgBody = HRResource.GetResource("回复: 请审批 ", "009004025678") + GetBizObjectName(processIns) + " 的" + service.Name;
            mailBody = string.Format(GetMessageFrame(), service.Name + HRResource.GetResource(" 被打回", "009004025704"), GetRestartUrl(processIns), HRResource.GetResource("查看结果", "009004025651"));
            SendMessage(processIns, msgBody, mailBody, new Conditions[] { Conditions.NoAgree, default(Conditions) });
        }

        public override void DoAfterProcessComplate(ProcessInstance processIns)
        {
            string mailBody = "";
            string msgBody = "";
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            // The approval notice goes out before the data is written, so a failure in Handle
            // comes only after recipients were notified.
            msgBody = service.Name + HRResource.GetResource(" 已经被批准！", "009004025705");
            mailBody = MakeMessageBody(processIns.StartActivityInstance, msgBody, HRResource.GetResource("查看结果", "009004025651"));
            SendMessage(processIns, msgBody, mailBody, new Conditions[] { Conditions.Agree, default(Conditions) });
            Handle(processIns, processIns.ProcessData);
        }

        public override void DoAfterActivityInsTrans(ProcessInstance processIns, ActivityInstance from)
        {
            Service service = ServiceFactory.Instance.GetService(processIns.Definition);
            // This is the same task as at creation, sent again when the process moves to another
            // activity, but the base hook is not called here.
            SendTask(processIns, HRResource.GetResource("请审批 ", "009004025369") + GetBizObjectName(processIns) + " 的" + service.Name, service.Name, HRResource.GetResource("查看", "009004025669"));
        }

        #region "检验合法性"

        /// <summary>
        /// 检测数据合法性
        /// </summary>
        public override bool DoCheckData(Guid processId, IProcessData data, out string message)
        {
            // No checks are made; every input is accepted.
            message = null;
            return true;
        }

        #endregion
        /// <summary>
        /// All three values come back as empty strings, whatever the process data holds.
        /// </summary>
        public override void GetHandleEmpInfo(ProcessInstance processIns, IProcessData data, out string empName, out string empUnitName, out string empPosition)
        {
            empUnitName = "";
            empName = "";
            empPosition = "";
        }

        public override Guid GetProcessEmpID(Guid processID, IProcessData data)
        {
            string selectSql = "SELECT name FROM Wf_ProcesseVariants WHERE datatype = 13 AND ProcessID = ?";
            DataTable table;
            DbUtils.RunSelectCommand(selectSql, out table, new IDbDataParameter[] { DbUtils.MakeGuidInParam("ProcessId", processID) });

            // Returns Guid.Empty when no datatype-13 variable exists; otherwise returns the ID
            // read from the data under the first variable's name.
            if (table != null && table.Rows.Count > 0)
            {
                string name = table.Rows[0][0].ToString();

                if (name != null)
                {
                    return data.GetID(GetKeyData(processID, name));
                }
            }

            return Guid.Empty;
        }
    }
}
