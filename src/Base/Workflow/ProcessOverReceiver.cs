/*
 * Wraps one row of Wf_ProcessOverReceivers, a receiver attached to a workflow process, and reads
 * each property from that cached row on demand. Static methods load a single row or all rows of a
 * process, and create or delete records through ProcessOverReceiverDacc. Recievers turns the
 * stored receiver into users according to its type, and SendMessage and SendTasks deliver to those
 * users. For node receivers, ProcessInstance must be set before Recievers is read.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Kingdee.ERP.HRMS.APTool;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.MessageSystem;
using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ProcessOverReceiver
    {
        /// <summary>
        /// The row this instance was built from; it is never null, because the constructor rejects
        /// null.
        /// </summary>
        private DataRow cacheRow;

        private ProcessOverReceiver(DataRow dr)
        {
            if (dr != null)
            {
                cacheRow = dr;
            }
            else
            {
                throw new ArgumentException("argument must not null");
            }
        }

        /// <summary>
        /// Returns null, rather than throwing, when no row has this ID.
        /// </summary>
        public static ProcessOverReceiver GetInstance(Guid guid)
        {
            DbInfo dbinfo = new DbInfo();
            DataTable table;

            string query = @"
					SELECT * 
					  FROM Wf_ProcessOverReceivers 
					     WHERE ID = ?";

            dbinfo.RunSelectCommand(query, out table, DbUtils.MakeGuidInParam("ID", guid));

            if (table != null && table.Rows.Count != 0)
            {
                return new ProcessOverReceiver(table.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// Set by callers. Only the node branch of Recievers reads it, and that branch throws if it
        /// is null.
        /// </summary>
        private ProcessInstance m_processInstance;

        public ProcessInstance ProcessInstance
        {
            get { return m_processInstance; }
            set { m_processInstance = value; }
        }

        public Guid ID
        {
            get
            {
                return new Guid(cacheRow["ID"].ToString());
            }
        }

        public Guid ProcessID
        {
            get
            {
                return new Guid(cacheRow["ProcessID"].ToString());
            }
        }

        /// <summary>
        /// Its meaning depends on Type: a position ID, an employee ID, or, for node receivers, the
        /// ID of an activity in ProcessID.
        /// </summary>
        public Guid ReceiverID
        {
            get
            {
                return new Guid(cacheRow["ReceiverID"].ToString());
            }
        }

        public ReceiverTypes Type
        {
            get
            {
                // Stored codes 0, 1 and 2 map to node, position and employee. Any other number
                // yields none, and a non-numeric value makes int.Parse throw.
                int intType = int.Parse(cacheRow["ReceiverType"].ToString());
                switch (intType)
                {
                    case 0:
                        return ReceiverTypes.node;

                    case 1:
                        return ReceiverTypes.position;

                    case 2:
                        return ReceiverTypes.employee;
                }
                return ReceiverTypes.none;
            }
        }

        public Conditions Condition
        {
            get
            {
                // The column holds the enum member's name, as written by CreateRecord through
                // Enum.GetName, so Enum.Parse turns it back into the value.
                return (Conditions)Enum.Parse(typeof(Conditions), cacheRow["Condition"].ToString());
            }
        }

        public int IsCanView
        {
            get
            {
                // This is a direct cast, so the column must hold a boxed int; any other value,
                // including DBNull, makes the cast throw.
                return (int)cacheRow["FIsCanViewBill"];
            }
        }

        /// <summary>
        /// Stores the type as its integer code and the condition as its enum name, matching what
        /// Type and Condition read back.
        /// </summary>
        public static Guid CreateRecord(Guid processID, Guid receiverID, ReceiverTypes type, Conditions condition)
        {
            ProcessOverReceiverDacc dacc = new ProcessOverReceiverDacc();
            return dacc.CreateRecordX(processID, receiverID, (int)type, Enum.GetName(typeof(Conditions), condition));
        }

        public static Guid CreateRecord(Guid processID, Guid receiverID, ReceiverTypes type, Conditions condition, int isCanViewBill)
        {
            ProcessOverReceiverDacc dacc = new ProcessOverReceiverDacc();
            return dacc.CreateRecordX(processID, receiverID, (int)type, Enum.GetName(typeof(Conditions), condition), isCanViewBill);
        }

        public static bool RecordIsExistX(Guid processID, Guid receiverID)
        {
            return ProcessOverReceiverDacc.RecordIsExistX(processID, receiverID);
        }

        public static void DeleteRecord(Guid guid)
        {
            ProcessOverReceiverDacc.DeleteRecord(guid);
        }

        public static void DeleteRecordOfProcess(Guid guid)
        {
            ProcessOverReceiverDacc.DeleteRecordOfProcess(guid);
        }

        public static void DeleteAllRecord(ArrayList guids)
        {
            ProcessOverReceiverDacc.DeleteAllRecord(guids);
        }

        /// <summary>
        /// A position gives the user of each owner, an employee gives that one user, and a node
        /// gives the participants of the matching activity instance. Returns null for a node whose
        /// activity has no instance yet and for type none, so callers must check for null.
        /// </summary>
        public UserCollection Recievers
        {
            get
            {
                switch (Type)
                {
                    case ReceiverTypes.position:
                        Position p = new Position(ReceiverID);
                        Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.EmployeeCollection curEmpList = p.Owners; ;
                        UserCollection curUList = new UserCollection();
                        foreach (Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee curEmp in curEmpList)
                        {
                            curUList.Add(curEmp.User);
                        }
                        return curUList;
                    case ReceiverTypes.employee:
                        UserCollection uList = new UserCollection();
                        uList.Add(Kingdee.ERP.HRMS.BusinessFacade.HumanSystem.Employee.GetEmployee(ReceiverID).User);
                        return uList;
                    case ReceiverTypes.node:
                        if (this.ProcessInstance == null)
                        {
                            throw new ArgumentException();
                        }
                        Activity activity = ActivityFactory.Instance.GetActivity(ProcessID, ReceiverID);
                        ActivityInstance activityInstance = this.ProcessInstance.GetActivityInstance(activity);
                        if (activityInstance != null)
                        {
                            return ParticipantUtils.GetUserList(activity.Participants, activityInstance, false);
                        }
                        else
                        {
                            return null;
                        }
                }
                return null;
            }
        }

        public void SendMessage(string subject, string content, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User sender)
        {
            UserCollection uList = this.Recievers;
            // Nothing is sent when Recievers returns null.
            if (uList != null)
            {
                Message.SendMessages(this.Recievers, sender.ID, subject, content);
            }
        }

        /// <summary>
        /// Uses the same null check as SendMessage, but sends tasks that carry the url and
        /// sourceId.
        /// </summary>
        public void SendTasks(string subject, string content, Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User sender, string url, Guid sourceId)
        {
            UserCollection uList = this.Recievers;
            if (uList != null)
            {
                Message.SendTasks(this.Recievers, sender.ID, subject, content, url, sourceId);
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when the process has no receivers.
        /// </summary>
        public static ArrayList ListReceiversOfProcess(Guid processID)
        {
            DbInfo dbinfo = new DbInfo();
            DataTable table;
            string query;
            ArrayList list = new ArrayList();

            query = @"
                            SELECT * FROM Wf_ProcessOverReceivers 
                              WHERE ProcessID = ?";

            dbinfo.RunSelectCommand(query, out table, DbUtils.MakeGuidInParam("ProcessID", processID));

            if (table != null && table.Rows.Count != 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    list.Add(new ProcessOverReceiver(dr));
                }
            }
            return list;
        }

        /// <summary>
        /// Works like the overload above, but keeps only rows whose Condition matches any of the
        /// given values. With no conditions, no filter is added.
        /// </summary>
        public static ArrayList ListReceiversOfProcess(Guid processID, params Conditions[] conditions)
        {
            DbInfo dbinfo = new DbInfo();
            DataTable table;
            string query;
            ArrayList list = new ArrayList();

            query = @"
                            SELECT * FROM Wf_ProcessOverReceivers 
                              WHERE ProcessID = ?";

            string temp = string.Empty;
            // Example: conditions A and B build " Condition = 'A' or Condition = 'B' or". Dropping
            // the last two characters removes the trailing or, giving " and ( Condition = 'A' or
            // Condition = 'B'  )". An undefined enum value makes Enum.GetName return null, which
            // concatenates as an empty name.
            for (int i = 0; i < conditions.Length; i++)
            {
                temp += " Condition = '" + Enum.GetName(typeof(Conditions), conditions[i]) + "' or";
            }
            if (temp.Length > 0)
            {
                temp = temp.Substring(0, temp.Length - 2);
                query += " and (" + temp + " )";
            }
            dbinfo.RunSelectCommand(query, out table, DbUtils.MakeGuidInParam("ProcessID", processID));

            if (table != null && table.Rows.Count != 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    list.Add(new ProcessOverReceiver(dr));
                }
            }
            return list;
        }
    }
}
