/*
 * Starts workflow process instances for HR services and supplies the one-step built-in processes
 * those services use. The static and instance Submit run DoSubmit inside a transaction. DoSubmit
 * looks up the service's process definition, resolves the current user's employee and inserts a
 * row into Wf_ProcessInstances. It then loads that row back as a ProcessInstance, lets the
 * service's BizInfoHandler save the submitted data, picks the form table and finally starts the
 * process. Submit(userAccount, connstr) follows the same steps for a given account and connection.
 * GetProcess maps a fixed set of built-in service IDs to one-step processes, building and
 * registering one from generated XML inside a transaction when it does not exist yet.
 */
using System;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using System.EnterpriseServices;

using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.DataServices;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.WebUI;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class ServiceOperation
    {
        /// <summary>
        /// Data submitted with the request; it is attached to the new process instance and handed
        /// to TempSaveData. The single-argument constructor leaves it null.
        /// </summary>
        private IProcessData m_processData;
        private Kingdee.ERP.HRMS.Human.Service m_service;

        /// <summary>
        /// Leaves m_processData null, so this instance carries no process data; GetProcessId and
        /// the table lookup work from the service alone.
        /// </summary>
        public ServiceOperation(Kingdee.ERP.HRMS.Human.Service service)
        {
            this.m_service = service;
        }

        /// <summary>
        /// Both arguments are required; either being null throws before any field is set.
        /// </summary>
        public ServiceOperation(IProcessData data, Kingdee.ERP.HRMS.Human.Service service)
        {
            if ((data == null) || (service == null))
            {
                throw new ArgumentNullException();
            }
            this.m_processData = data;
            this.m_service = service;
        }

        /// <summary>
        /// Wraps the instance Submit in a JobTransaction, and that method in turn runs DoSubmit
        /// through its own RunInTransaction inside this call.
        /// </summary>
        public static void Submit(IProcessData data, Kingdee.ERP.HRMS.Human.Service service)
        {
            Kingdee.ERP.HRMS.Common.Schedule.JobTransaction trans = new Kingdee.ERP.HRMS.Common.Schedule.JobTransaction();
            ServiceOperation serviceOp = new ServiceOperation(data, service);
            Kingdee.ERP.HRMS.Common.RunInTransactionDelegate transDelegate = new Kingdee.ERP.HRMS.Common.RunInTransactionDelegate(serviceOp.Submit);
            trans.RunInTransaction(transDelegate);
        }

        public void Submit()
        {
            /*
             * 插入流程实例到数据库中
             * 创建流程线程
             * 执行流程线程
            */
            RunInTransaction trans = new RunInTransaction();
            // DoSubmit is handed to trans.Run as one delegate, so the insert, the data save and
            // the process start all happen inside that single Run call.
            RunInTransactionDelegate transDelegate = new RunInTransactionDelegate(this.DoSubmit);

            trans.Run(transDelegate);
            trans.Dispose();


        }
        /// <summary>
        /// 提交
        /// </summary>
        private void DoSubmit()
        {
            // A missing process definition stops the submit before anything is written; the
            // message is the service name followed by a localized text.
            string processId = this.GetProcessId();
            if (processId == null)
            {
                throw new ArgumentException(this.m_service.Name + HRResource.GetResource("没有定义工作流程！", "009004025524"));
            }

            // Runs before any insert on this path; the connection-string Submit does not call it.
            Kingdee.Erp.Base.Workflow.ProcessManage.CheckUpgrad();

            // The employee is resolved from the logged-in account through CurrentEmployee; an
            // account with no linked employee throws before the insert.
            Employee initiator = ServiceOperation.CurrentEmployee;
            if (initiator == null)
            {
                throw new InvalidOperationException("当前登录用户没有对应的员工！");
            }

            ///A. 插入流程实例
            string commString = @"
					INSERT INTO Wf_ProcessInstances
						(Id,	DefinitionId,
						InstanceData,State,CreationTime,InitiatorEmId)
					";
            commString = commString + "VALUES (?, ?, ?, ?, ?,?)	";

            // The same new GUID is the row key and the handle later passed to GetProcessInstance,
            // TempSaveData and StartProcess.
            System.Guid instId = System.Guid.NewGuid();
            // InstanceData is stored as null and State as Enabled; the submitted data is saved
            // afterwards through TempSaveData, not in this insert.
            DbUtils.RunCommand(commString, new IDbDataParameter[6]{
				DbUtils.MakeGuidInParam("Id", instId),
				DbUtils.MakeGuidInParam("DefinitionId", new System.Guid(processId)),
				DbUtils.MakeLongVarWCharInParam("InstanceData",null),
				DbUtils.MakeInt32InParam("State",(int)ProcessState.Enabled),
				DbUtils.MakeDateTimeInParam("CreationTime",DateTime.Now),
                DbUtils.MakeGuidInParam("InitiatorEmId", initiator.ID)
			    }
            );

            // The instance is fetched by the ID just inserted, so this call follows the insert.
            ProcessInstance pInstance = ProcessInstanceFactory.Instance.GetProcessInstance(instId);
            pInstance.ProcessData = this.m_processData;

            //保存数据，流程启动后会自动调用onstart，
            this.m_service.BizInfoHandler.TempSaveData(pInstance, this.m_processData, instId);

            // The table ID has two sources: built-in services look up hrms_services by their
            // handler ID, other services use their own Table; both branches throw when nothing is
            // found.
            string tableID = null;
            if (m_service.IsBuildIn)
            {
                string title;
                tableID = ServiceOperation.GetHumanServiceTable(this.m_service.HandleId,null,out  title);
                if (tableID == null)
                {
                    throw new Exception("不支持这种流程！");
                }
            }            
            else
            {
                Table table = this.m_service.Table;
                if (table == (Table)null)
                {
                    throw new Exception("不支持这种流程！");
                }
                tableID = table.ID.ToString();
            }

            // CurrentEmployee is read again here, which runs its account query a second time.
            Kingdee.Erp.Base.Workflow.ProcessManage.StartProcess(processId, ServiceOperation.CurrentEmployee, instId, tableID);

        }

        /// <summary>
        /// 获取当前操作员
        /// 获取的是系统当前登录用户的对应的员工
        /// </summary>
        private static Employee CurrentEmployee
        {
            // Looks up the HRMS_Users row for the web login name and returns the joined
            // HM_Employees row as an Employee. With several matches only the first row is used;
            // with none it returns null.
            get
            {
                string account = WebUtils.GetCurrentUserName();
                string commString = @"SELECT B.*
									FROM HRMS_Users A
									INNER JOIN HM_Employees B On A.FEmpID = B.EM_ID
									Where A.Account = ?";
                DataTable employeeTable;
                DbUtils.RunSelectCommand(commString, out employeeTable,
                    new IDbDataParameter[]{
                        DbUtils.MakeNVarCharInParam("Account", account, 50)});

                if (employeeTable.Rows.Count <= 0)
                {
                    return null;
                }
                return new Employee(employeeTable.Rows[0]);
            }
        }

        /// <summary>
        /// Same sequence as DoSubmit, for callers that supply the account and connection string
        /// themselves. The employee comes from Employee.GetEmployee, and the insert and
        /// StartProcess receive connstr. It does not call CheckUpgrad and opens no transaction of
        /// its own.
        /// </summary>
        public void Submit(string userAccount, string connstr)
        {
            string processId = this.GetProcessId();
            if (processId == null)
            {
                throw new ArgumentException(this.m_service.Name + HRResource.GetResource("没有定义工作流程！", "009004025524"));
            }

            Employee emp = Employee.GetEmployee(connstr, userAccount);
            if (emp == null)
            {
                throw new InvalidOperationException("当前登录用户没有对应的员工！");
            }

            ///B. 插入流程实例
            string commString = @"
					INSERT INTO Wf_ProcessInstances
						(Id,	DefinitionId,
						InstanceData,State,CreationTime,InitiatorEmId)
					";
            commString = commString + "VALUES (?, ?, ?, ?, ?,?)	";

            System.Guid instId = System.Guid.NewGuid();
            DbUtils.RunCommand(commString, connstr, new IDbDataParameter[6]{
				DbUtils.MakeGuidInParam("Id", instId),
				DbUtils.MakeGuidInParam("DefinitionId", new System.Guid(processId)),
				DbUtils.MakeLongVarWCharInParam("InstanceData",null),
				DbUtils.MakeInt32InParam("State",(int)ProcessState.Enabled),
				DbUtils.MakeDateTimeInParam("CreationTime",DateTime.Now),
                DbUtils.MakeGuidInParam("InitiatorEmId", emp.ID)
			    }
            );

            ProcessInstance pInstance = ProcessInstanceFactory.Instance.GetProcessInstance(instId);
            pInstance.ProcessData = this.m_processData;

            //保存数据，流程启动后会自动调用onstart，
            this.m_service.BizInfoHandler.TempSaveData(pInstance, this.m_processData, instId);

            string tableID = null;
            if (this.m_service.IsBuildIn)
            {
                string title;
                tableID = ServiceOperation.GetHumanServiceTable(this.m_service.HandleId, null, out title);
                if (tableID == null)
                {
                    throw new Exception("不支持这种流程！");
                }
            }            
            else
            {
                Table table = this.m_service.Table;
                if (table == (Table)null)
                {
                    throw new Exception("不支持这种流程！");
                }
                tableID = table.ID.ToString();
            }

            Kingdee.Erp.Base.Workflow.ProcessManage.StartProcess(connstr, processId, emp, instId, tableID);

        }

        /// <summary>
        /// Returns the FProcessID of the built-in definition registered for this service in
        /// t_Wf_DefProcess, or null when the query yields nothing; an instance without a service
        /// throws first.
        /// </summary>
        public string GetProcessId()
        {
            if (this.m_service == null)
            {
                throw new ArgumentNullException();
            }
            string commString = "select FProcessID from " + ("t_Wf_DefProcess" + " where BuiltIn = 1 and FServiceID = ?");
            object obj2 = DbUtils.RunScalarCommand(commString, new IDbDataParameter[] { DbUtils.MakeGuidInParam("serviceid", this.m_service.ID) });
            if (obj2 != null)
            {
                return (string)obj2;
            }
            return null;
        }

        /// <summary>
        /// Covers a fixed list of seven built-in service IDs, and any other service returns null.
        /// Each case fetches or creates the one-step process with the paired process ID and a
        /// localized name. The pairs are the same as in GetProcessID, so a change to one list
        /// belongs in the other.
        /// </summary>
        public static Process GetProcess(Kingdee.ERP.HRMS.Human.Service service)
        {
            Process process = null;
            if (service == null)
            {
                throw new ArgumentNullException();
            }
            // Guid.ToString gives lower-case hex, so it is upper-cased to compare with the
            // upper-case literals below.
            switch (service.ID.ToString().ToUpper())
            {
                case "859816B9-5CB7-4B6D-9D06-63E61AF0F06D":
                    process = ServiceOperation.GetOneStepProcess(service, "8422B345-52AF-4269-ADA9-60CABEBCAC4F", HRResource.GetResource("内置辞职一步流程", "009004025526"));
                    break;

                case "F0BE0253-9325-49BD-810F-7D81A5FAFD55":
                    process = ServiceOperation.GetOneStepProcess(service, "C6CC3A83-A5B2-4A1D-854C-3E7066E08E47", HRResource.GetResource("内置请假一步流程", "009004025527"));
                    break;

                case "E868EBFA-3527-46DD-90E3-1B19B05F4BEA":
                    process = ServiceOperation.GetOneStepProcess(service, "A0676B5B-69F3-44DF-BE8E-AF6409F14254", HRResource.GetResource("内置销假一步流程", "009004025528"));
                    break;

                case "01BE7EE3-81FA-4542-BB1C-82C2477F428C":
                    process = ServiceOperation.GetOneStepProcess(service, "1D01AB7B-A7CE-4C7E-909C-F72F3987660C", HRResource.GetResource("内置离退休一步流程", "009004025529"));
                    break;

                case "B313C077-9F2E-4229-A385-88F26E8A8383":
                    process = ServiceOperation.GetOneStepProcess(service, "8412217E-BE71-4060-8CBA-3E7C3ECC54F3", HRResource.GetResource("内置异动一步流程", "009004025530"));
                    break;

                case "E0C8A753-D8E6-4224-AF80-9751D09A2120":
                    process = ServiceOperation.GetOneStepProcess(service, "3A533EBB-AAB7-4246-A6C8-120A0FA2F434", HRResource.GetResource("内置辞退一步流程", "009004025531"));
                    break;
                case "0FD0D226-6C6C-47DF-83E0-CC138203C18B":
                    process = ServiceOperation.GetOneStepProcess(service, "DAD5B618-11E1-4723-A5E9-25CB81397A6C", HRResource.GetResource("内置转正一步流程", "009004025532"));
                    break;

            }
            return process;
        }

        /// <summary>
        /// Returns the paired process ID for the same seven service IDs as GetProcess without
        /// touching the database; any other service gets the fixed string at the end.
        /// </summary>
        public static string GetProcessID(Kingdee.ERP.HRMS.Human.Service service)
        {
            if (service == null)
            {
                throw new ArgumentNullException();
            }
            switch (service.ID.ToString().ToUpper())
            {
                case "859816B9-5CB7-4B6D-9D06-63E61AF0F06D":
                    return "8422B345-52AF-4269-ADA9-60CABEBCAC4F";

                case "F0BE0253-9325-49BD-810F-7D81A5FAFD55":
                    return "C6CC3A83-A5B2-4A1D-854C-3E7066E08E47";

                case "E868EBFA-3527-46DD-90E3-1B19B05F4BEA":
                    return "A0676B5B-69F3-44DF-BE8E-AF6409F14254";

                case "01BE7EE3-81FA-4542-BB1C-82C2477F428C":
                    return "1D01AB7B-A7CE-4C7E-909C-F72F3987660C";

                case "B313C077-9F2E-4229-A385-88F26E8A8383":
                    return "8412217E-BE71-4060-8CBA-3E7C3ECC54F3";

                case "E0C8A753-D8E6-4224-AF80-9751D09A2120":
                    return "3A533EBB-AAB7-4246-A6C8-120A0FA2F434";

                case "0FD0D226-6C6C-47DF-83E0-CC138203C18B":
                    return "DAD5B618-11E1-4723-A5E9-25CB81397A6C";
            }
            return "00000000-0000-0000-0000-000000000000";
        }


        /// <summary>
        /// Returns the stored process when ProcessFactory already has it. Otherwise it builds one
        /// through CreateProcessTransaction inside a JobTransaction and returns what that
        /// transaction created.
        /// </summary>
        private static Process GetOneStepProcess(Kingdee.ERP.HRMS.Human.Service service, string processId, string name)
        {
            System.Guid guid = new System.Guid(processId);
            Process process = ProcessFactory.Instance.GetProcess(guid);
            if (process == null)
            {
                CreateProcessTransaction tran = new ServiceOperation.CreateProcessTransaction(service, guid, name);
                Kingdee.ERP.HRMS.Common.Schedule.JobTransaction trans = new Kingdee.ERP.HRMS.Common.Schedule.JobTransaction();
                Kingdee.ERP.HRMS.Common.RunInTransactionDelegate transDelegate = new Kingdee.ERP.HRMS.Common.RunInTransactionDelegate(tran.CreateProcess);
                trans.RunInTransaction(transDelegate);
                // Read after RunInTransaction returns, because the delegate stores its result on
                // tran rather than returning it.
                process = tran.GetCreatedProcess();
            }
            return process;
        }

        /// <summary>
        /// Builds the XML definition of a one-step process with a single start activity. Localized
        /// labels from HRResource sit between fixed markup fragments.
        /// </summary>
        private static string GetOneStepProcessDef(System.Guid processId, string name)
        {
            string[] strTmp ={ //0
                              @"
              <Process>
              <Header>
              <Id>{0}</Id> 
              <Name>{1}</Name> 
              <Description /> 
              <StartActivity>"
				, //1
                               HRResource.GetResource("开始", "009004025534")
				, //2
                                "</StartActivity> \r\n  <Responsible>"
				, //3
                                HRResource.GetResource("流程责任人", "009004025533")
				, //4
                                @"</Responsible> 
              <PublicationStatus>0</PublicationStatus> 
              <IsCrossCompany>false</IsCrossCompany> 
              <Version>1</Version> 
              <Layout>100,100</Layout> 
              <CreationTime>2003-5-23 9:30:30</CreationTime> 
              <Participant>
              <Id>dffa8695-5e74-4468-a4a8-53277a53015a</Id> 
              <Name>"
				, //5
                                HRResource.GetResource("流程责任人", "009004025533")
				, //6
                                @"</Name> 
              <Description /> 
              <ParticipantType>2</ParticipantType> 
              <ParticipantName>Administrator</ParticipantName> 
              <ParticipantId>a3bd5182-ca00-4584-94f7-7dd54e82b7a6</ParticipantId> 
              </Participant>
              <Participant>
              <Id>ed27735b-05bc-40fb-bd5f-c50e3b9b2c8c</Id> 
              <Name>"
				, //7
                                HRResource.GetResource("内置转正一步流程", "009004025532")
				, //8
                                "</Name> \r\n  <Description /> \r\n  <ParticipantType>5</ParticipantType> \r\n  <ParticipantName>"
				, //9
                                HRResource.GetResource("内置转正一步流程", "009004025532")
				, //10
                                @"</ParticipantName> 
              <ParticipantId>2aec7433-2597-4394-8df5-417f739f1013</ParticipantId> 
              </Participant>
              <Attributes /> 
              </Header>
              <Body>
              <Activity>
              <Id>06289e28-6ce7-4a01-a1d8-1f9e70eb10d6</Id> 
              <Name>"
				, //11
                                HRResource.GetResource("开始", "009004025534")
				, //12
                                "</Name> \r\n  <Description>"
				, //13
                                HRResource.GetResource("活动描述", "009004025535")
				, //14
                                @"</Description> 
              <Duration>1</Duration> 
              <DurationUnit>3</DurationUnit> 
              <InstanceMode>1</InstanceMode> 
              <StartMode>1</StartMode> 
              <FinishMode>1</FinishMode> 
              <ActivityType>0</ActivityType> 
              <Layout>50,50</Layout> 
              <Priority>4</Priority> 
              <Attributes /> 
              <Participant>
              <Name>"
				, //15
                                HRResource.GetResource("内置转正一步流程", "009004025532")
				, //16
                                @"</Name> 
              <Description /> 
              </Participant>
              </Activity>
              </Body>
              </Process>
            "};

            // All seventeen fragments are joined in order. The result is used as a format string,
            // so {0} becomes the process ID and {1} the name, and no other braces may appear in
            // it.
            string oneStepProcessDef = strTmp[0] + strTmp[1] + strTmp[2] + strTmp[3] + strTmp[4] + strTmp[5] + strTmp[6] + strTmp[7] + strTmp[8] + strTmp[9] + strTmp[10] + strTmp[11] + strTmp[12] + strTmp[13] + strTmp[14] + strTmp[15] + strTmp[16];

            return string.Format(oneStepProcessDef, processId, name);
        }

        /// <summary>
        /// Finds the built-in service in hrms_services with FTopClassID 40 for the given handler
        /// and returns the first row's TableID as text, or null when no row exists. title starts
        /// empty and gets the service name only when culture is not null; culture is used for
        /// nothing else.
        /// </summary>
        public static string GetHumanServiceTable(Int32 handleId, string culture, out string title)
        {
            title = "";
            string commString = "select Name, TableID from hrms_services where FTopClassID=40 and isbuildin=1 and HandlerID = ?";
            DataTable servicesTable;
            DbUtils.RunSelectCommand(commString, out servicesTable, 
                new IDbDataParameter[]{
                    DbUtils.MakeInt32InParam("handlerid", handleId)});

            if (servicesTable == null || servicesTable.Rows.Count == 0)
                return null;

            if (culture != null)
                title = servicesTable.Rows[0]["name"].ToString();

            return servicesTable.Rows[0]["TableID"].ToString();
        }



        /// <summary>
        /// Carries the arguments and result of one process creation, so that CreateProcess can run
        /// as a parameterless transaction delegate.
        /// </summary>
        internal class CreateProcessTransaction
        {
            private Kingdee.ERP.HRMS.Human.Service service;
            private System.Guid processID;
            private string name;
            private Process process;

            internal CreateProcessTransaction(Kingdee.ERP.HRMS.Human.Service service, System.Guid processId, string name)
            {
                this.service = service;
                this.processID = processId;
                this.name = name;
            }
            internal Process GetCreatedProcess()
            {
                return this.process;
            }

            /// <summary>
            /// The steps run in order: the process is created from the XML first, because the
            /// category, key data and owner calls all use this.process; Release is called last,
            /// after everything is attached.
            /// </summary>
            internal void CreateProcess()
            {
                string oneStepProcessDef = ServiceOperation.GetOneStepProcessDef(this.processID, this.name);
                XmlDocument processDoc = new XmlDocument();
                processDoc.LoadXml(oneStepProcessDef);
                this.process = ProcessFactory.Instance.CreateProcess(processDoc, false);

                ProcessCategoryFactory.Instance.AddProcessToCategory(new Guid("5AECB506-68A9-4D32-B9ED-6E3710C35CBB"), this.process.Id);

                this.service.BizInfoHandler.DefineKeyData(this.process, this.service);
                Guid jobId = new Guid("a65dcd2c-b76f-453b-b547-fab71b8e432c");
                // The owner is created with a fixed job ID and type 13, and the owner type is then
                // set to the same value as text.
                ProcessOwnerFactory.Instance.CreateProcessOwner(this.service.ID, this.process.Id, jobId, 13);
                ProcessOwnerFactory.Instance.UpdateProcessOwnerType("13", this.process.Id);
                this.process.Release();
            }
        }

    }
}
