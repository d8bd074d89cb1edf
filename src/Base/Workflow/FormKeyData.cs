/*
 * Maps rows of the Wf_ProcesseVariants table to ProcessFormKeyData objects and offers static
 * lookups that run SQL through DbUtils and build one object per returned row. Every lookup ends in
 * the DataRow constructor, which copies the row's columns into read-only fields. The owning
 * Process is loaded lazily from ProcessFactory on first use and then cached. The matching
 * ProcessServiceVariant is not cached: each read asks ProcessServiceVariantFactory again, using
 * the cached Process and this object's Name. Equality and hashing depend only on the record Id.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Utils;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /** 
      @brief 工作流加载数据的依据。

      FormKeyData是工作流的数据加载的关键依据。有这样一句话：“流动的是数据，
      流转的是数据。”—这句话概括了工作流的一种特性，即数据时被活动（Activity）传
      来传去的。

      在现良好设计的工作流里，概念模型和做为组件的实现最好有对应的一一对应的
      关系，所以数据也总是由对象编程的方式进行交换。然而当工作流要与传统的E
      RP数据实现交换时却是一个十分棘手的问题。其中比较主要的困难有：
      - 如何指明不同的功能之间需要什么数据格式？（BOM />HR之间用什么格样的数据结构交换？）
      - 如何指明两种功能之间数据存储形式不同而不能直接交换数据时，如何进行数据转换？（BO
      M是树状的，而HR里没有这种数据结构的表达形式）

      带着这些问题，FormKeyData和Activity有了“形影相附”的关系 (FormKeyData中有一个字段propNam
      e,记录Activity的名字) 。而ProcessservicesVariant也有形影相附的关系（使用Servi
      ceVariantKeyData 为接口来操作数据存储部分）。
     
      @see Activity
      @see ProcessServiceVariant
      */
    public class ProcessFormKeyData
    {
        /// <summary>
        /// Cache for the Process property; it stays null until that property is first read.
        /// </summary>
        private Process m_process;
        /// <summary>
        /// Key of the owning process, taken from the row; the Process property uses it to load the
        /// process.
        /// </summary>
        private Guid m_processId;

        private DataType m_dataType;
        private Guid m_Id;
        private string m_name;
        private string m_name_cht;
        private string m_name_en;

        /// <summary>
        /// 由datarow对象 构造 <see cref="ProcessFormKeyData"/> class.
        /// </summary>
        /// <param name="dataRow">数据行.</param>
        public  ProcessFormKeyData( DataRow dataRow)
        {
            // Only the column values are copied, so the object does not keep the DataRow or its
            // table alive.
            DbUtils.GetValue(dataRow, "Id", out m_Id);
            DbUtils.GetValue(dataRow, "ProcessID", out m_processId);

            DbUtils.GetValue(dataRow, "Name", out m_name);
            DbUtils.GetValue(dataRow, "Name_CHT", out m_name_cht);
            DbUtils.GetValue(dataRow, "Name_EN", out m_name_en);

            int dataType;
            // The column is read as an int and cast on the next line; a number with no matching
            // DataType member still casts, and the raw value is kept.
            DbUtils.GetValue(dataRow, "DataType", out dataType);

            m_dataType = (DataType) dataType;
        }
        /// <summary>
        /// 得到Process
        /// </summary>
        /// <value>The process.</value>
        public Process Process
        {
            get
            {
                // The first read hits ProcessFactory, and later reads return the same instance. If
                // the factory returns null, the next read asks the factory again.
                if (m_process == null)
                {
                    m_process = ProcessFactory.Instance.GetProcess( m_processId);
                }
                return m_process;
            }
        }
        /// <summary>
        /// 所属的Process的Id值
        /// </summary>
        /// <value>The process ID.</value>
        public Guid ProcessID
        {
            get { return m_processId; }
        }

        /// <summary>
        /// 记录的Id 
        /// </summary>
        /// <value>The ID.</value>
        public Guid ID       {            get { return m_Id; }    }

        /// <summary>
        ///  数据类型
        /// </summary>
        /// <value>The type of the data.</value>
        public DataType DataType{            get { return m_dataType; }    }
        /// <summary>
        /// 名字
        /// </summary>
        /// <value>The name.</value>
        public string Name            {            get { return m_name; }        }

        /// <summary>
        /// Gets the name_ CHT.
        /// </summary>
        /// <value>The name_ CHT.</value>
        public string Name_CHT {
            get { return m_name_cht; }
        }
        /// <summary>
        /// Gets the name_ EN.
        /// </summary>
        /// <value>The name_ EN.</value>
        public string Name_EN
        {
            get { return m_name_en; }
        }

        /// <summary>
        /// 得到ProcessServiceVariant
        /// </summary>
        /// <value>The ProcessServiceVariant instance.</value>
        public ProcessServiceVariant ProcessServiceVariant
        {
            get
            {
                // Each read makes a new factory call, keyed by the owning Process and this
                // object's Name. IsUseAsActivityParticipant reads this property twice, so it makes
                // two calls.
                return Kingdee.ERP.HRMS.Base.Workflow.ProcessServiceVariantFactory.Instance.GetProcessServiceVariant(this.Process,  this.Name);
            }
        }

        /// <summary>
        /// 判断是否相等
        /// </summary>
        /// <param name="obj">比较的对象.</param>
        /// <returns>
        /// 是否相等
        /// </returns>
        public override bool Equals(object obj)
        {
            // The type check also makes a null argument return false.
            if (obj is ProcessFormKeyData)
            {
                ProcessFormKeyData other = (ProcessFormKeyData) obj;
                // Only Id is compared; two objects loaded at different times from the same row are
                // equal even if Name or DataType changed in between.
                if (other.ID != m_Id)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用于生成Hash值.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Based on the same Id used by Equals, so equal objects always give the same hash.
            return m_Id.GetHashCode();
        }

        #region 数据管理
        /// <summary>
        /// 得到ProcessFormKeyData列表
        /// </summary>
        /// <param name="process">所属的流程Process</param>
        /// <returns>A ArrayList 对象</returns>
        public static ArrayList List(Process process)
        {

            // Rows whose Name starts with "@@" are left out; '@' is not a LIKE wildcard, so a name
            // such as "@@temp" is excluded and "Salary" is kept.
            const string sqlString =
                      @"
					SELECT *
					FROM Wf_ProcesseVariants
					WHERE (ProcessID = ?) and Name not like '@@%'
				";

            DataTable table;
            DbUtils.RunSelectCommand(sqlString, out table,
                                     DbUtils.MakeGuidInParam("ProcessID", process.Id));

            // The list is sized to the row count; with no rows it is returned empty, not null.
            ArrayList keyDatas = new ArrayList(table.Rows.Count);
            if (table.Rows.Count > 0)
            {
                foreach (DataRow keyDataRow in table.Rows)
                {
                    keyDatas.Add(new ProcessFormKeyData(keyDataRow));
                }
            }
            return keyDatas;
        }

        /// <summary>
        /// 得到ProcessFormKeyData列表
        /// </summary>
        /// <param name="processId">所属的流程ProcessId</param>
        /// <returns>A ArrayList 对象</returns>
        public static ArrayList List(string processId)
        {

            // Same filter as the Process overload, so both overloads return the same rows for the
            // same process.
            const string sqlString =
                      @"
					SELECT *
					FROM Wf_ProcesseVariants
					WHERE (ProcessID = ?) and Name not like '@@%'
				";

            DataTable table;
            // new Guid throws on a string that is not a valid GUID, before any query runs. This
            // overload also passes ReadCommitted isolation to DbUtils.
            DbUtils.RunSelectCommand(sqlString, Isolation.ReadCommitted, out table,
                                     DbUtils.MakeGuidInParam("ProcessID", new Guid(processId)));

            ArrayList keyDatas = new ArrayList(table.Rows.Count);
            if (table.Rows.Count > 0)
            {
                foreach (DataRow keyDataRow in table.Rows)
                {
                    keyDatas.Add(new ProcessFormKeyData(keyDataRow));
                }
            }
            return keyDatas;
        }

        /// <summary>
        /// 得到ProcessFormKeyData列表
        /// </summary>
        /// <param name="activity">可编辑数据的活动Activity</param>
        /// <returns>A ArrayList 对象</returns>
        public static ArrayList List(Activity activity )
        {
            // A variant is returned only when a form item bound to it lets this activity edit
            // (AllowEdit = 1). Its name must also equal a service variant name of a service linked
            // to the variant's process. DISTINCT merges rows repeated by several form items. The
            // ServiceVariantID and ServiceVariantName columns are not read by the constructor.
            const string sqlString =
                      @"
SELECT DISTINCT 
      Wf_serviceVariants_1.Id AS ServiceVariantID, 
      Wf_serviceVariants_1.Name AS ServiceVariantName, Wf_ProcesseVariants.Id, 
      Wf_ProcesseVariants.ProcessId, Wf_ProcesseVariants.Name,Wf_ProcesseVariants.Name_CHT,Wf_ProcesseVariants.Name_EN,
      Wf_ProcesseVariants.DataType
FROM Wf_ProcesseVariants INNER JOIN
      Frm_FormItems ON 
      Wf_ProcesseVariants.Id = Frm_FormItems.KeyDataID INNER JOIN
      Frm_FormItemActivities ON 
      Frm_FormItems.Id = Frm_FormItemActivities.FormItemId INNER JOIN
      HRMS_ServiceProcesses ON 
      Wf_ProcesseVariants.ProcessId = HRMS_ServiceProcesses.ProcessId INNER JOIN
      Wf_serviceVariants Wf_serviceVariants_1 ON 
      HRMS_ServiceProcesses.ServiceId = Wf_serviceVariants_1.ServiceId AND 
      Wf_ProcesseVariants.Name = Wf_serviceVariants_1.Name
WHERE (Frm_FormItemActivities.ActivityId = ?) AND (Frm_FormItemActivities.AllowEdit = 1)
		";

            DataTable table;
            // The only placeholder is filled with the activity's Id; the parameter name given here
            // does not change which value fills it.
            DbUtils.RunSelectCommand(sqlString, out table,
                                     DbUtils.MakeGuidInParam("ProcessID", activity.Id));

            ArrayList keyDatas = new ArrayList(table.Rows.Count);
            if (table.Rows.Count > 0)
            {
                foreach (DataRow keyDataRow in table.Rows)
                {
                    keyDatas.Add(new ProcessFormKeyData(keyDataRow));
                }
            }
            return keyDatas;
        }

        /// <summary>
        /// 检测本对象是否被相应的ActivityParticipant使用
        /// </summary>
        /// <param name="process">所属的Process.</param>
        /// <returns>A bool 类型</returns>
        public bool IsUseAsActivityParticipant(Process process)
        {
            // Counts participants in the given process whose Description contains
            // "process.variant" and also contains either the service variant's name or its Id
            // text. A null name is replaced by an empty string, and single quotes are doubled so
            // the name stays inside the SQL literal.
            string sqlString =
                      @"
			SELECT count(*)
			FROM Wf_ActivityParticipants
			WHERE (Description LIKE '%process.variant%') 
					AND (Description LIKE '%" + (this.ProcessServiceVariant.Name ?? string.Empty).Replace("'", "''") + @"%' or Description LIKE '%" + this.ProcessServiceVariant.Id + @"%') 
					AND (ProcessId = ?)	";


            // The process argument, not this object's own Process, sets the ProcessId filter;
            // count(*) comes back as an int, so the cast holds.
            int iCount = (int) DbUtils.RunScalarCommand(sqlString, DbUtils.MakeGuidInParam("ProcessID", process.Id));
           
            return iCount > 0;
        }

        /// <summary>
        /// 得到指定指定的实例
        /// </summary>
        /// <param name="process">Process.</param>
        /// <param name="name">名字.</param>
        /// <returns>A ProcessFormKeyData 对象的实例</returns>
        public static ProcessFormKeyData GetInstance(Process process, string name)
        {
            // Unlike the List queries, this lookup does not skip "@@" names. The name parameter is
            // declared as NVarChar(50).
            const string sqlString =
                      @"
					SELECT *
					FROM Wf_ProcesseVariants
					WHERE  ProcessId = ? and Name =?
				";
            DataTable table;
            DbUtils.RunSelectCommand(sqlString, out table,
            DbUtils.MakeGuidInParam("ProcessId", process.Id),
            DbUtils.MakeNVarCharInParam("Name", name, 50));

            // When several rows share the process and name, the first row returned is used; with
            // none, the result is null.
            if (table.Rows.Count > 0)
            {
                return new ProcessFormKeyData(table.Rows[0]);
            }
            else
                return null;
        }
        /// <summary>
        /// Same query as the Process overload but takes the key directly, so no Process object has
        /// to be loaded first.
        /// </summary>
        public static ProcessFormKeyData GetInstance(Guid processId, string name)
        {
            const string sqlString =
                      @"
					SELECT *
					FROM Wf_ProcesseVariants
					WHERE  ProcessId = ? and Name =?
				";
            DataTable table;
            DbUtils.RunSelectCommand(sqlString, out table,
            DbUtils.MakeGuidInParam("ProcessId", processId),
            DbUtils.MakeNVarCharInParam("Name", name, 50));

            if (table.Rows.Count > 0)
            {
                return new ProcessFormKeyData(table.Rows[0]);
            }
            else
                return null;
        }

        /// <summary>
        /// Finds the process variant that has the same Name and DataType as the given service
        /// variant. It must belong to a process linked, through HRMS_ServiceProcesses, to that
        /// variant's service. Only the Id is fetched here; GetInstance(Guid) then reloads the full
        /// row, so a hit costs two queries.
        /// </summary>
        public static ProcessFormKeyData GetInstance(Guid serviceVariantId, Guid processId)
        {
            const string sqlString =
                      @"
			SELECT  Wf_ProcesseVariants.Id AS Id
			FROM Wf_serviceVariants INNER JOIN
				Wf_ProcesseVariants ON 
				Wf_serviceVariants.Name = Wf_ProcesseVariants.Name AND 
				Wf_serviceVariants.DataType = Wf_ProcesseVariants.DataType INNER JOIN
				HRMS_ServiceProcesses ON 
				Wf_serviceVariants.ServiceId = HRMS_ServiceProcesses.ServiceId AND 
				Wf_ProcesseVariants.ProcessId = HRMS_ServiceProcesses.ProcessId INNER JOIN
				HRMS_Services ON Wf_serviceVariants.ServiceId = HRMS_Services.Id AND 
				HRMS_ServiceProcesses.ServiceId = HRMS_Services.Id
				WHERE (Wf_serviceVariants.Id = ? and Wf_ProcesseVariants.ProcessId =?)
				";
            // Both parameters are named "ID", so only their order fills the two placeholders: the
            // service variant Id first, then the process Id.
            object obj = DbUtils.RunScalarCommand(sqlString, DbUtils.MakeGuidInParam("ID", serviceVariantId), DbUtils.MakeGuidInParam("ID", processId));

            if (obj != null)
            {
                // The cast assumes the scalar is a Guid. The second query can still return null if
                // the row is removed between the two calls.
                return ProcessFormKeyData.GetInstance((Guid)obj);
            }
            else
                return null;
        }
        /// <summary>
        /// 得到指定指定的实例
        /// </summary>
        /// <param name="id">记录的Id</param>
        /// <returns>A ProcessFormKeyData 对象的实例</returns>
        public static ProcessFormKeyData GetInstance(Guid id)
        {
            // Lookup by primary key; returns null when no row has this Id.
            const string sqlString =
                      @"
					SELECT *
					FROM Wf_ProcesseVariants
					WHERE (ID = ?) 
				";
            DataTable table;
            DbUtils.RunSelectCommand(sqlString, out table,
            DbUtils.MakeGuidInParam("ID", id));

            if (table.Rows.Count > 0)
            {
                return new ProcessFormKeyData(table.Rows[0]);
            }
            else
                return null;
        }

        /// <summary>
        /// 得到流程对象所能参与的活动的数据对象
        /// </summary>
        /// <param name="processId">流程ID．.</param>
        /// <returns>A DataTable 对象的实例</returns>
        public static DataTable GetProcessVariants(Guid processId)
        {
            // Returns the raw table with every column, including "@@" names that the List
            // overloads skip.
            const string sqlString =
                      @"
					SELECT *
						FROM Wf_ProcesseVariants
							WHERE  ProcessId = ?
					";

            DataTable table;
            // The parameter has an empty name; the single positional placeholder is filled by
            // order alone.
            DbUtils.RunSelectCommand(sqlString, out table,
            DbUtils.MakeGuidInParam("", processId));

            return table;
        }
        #endregion

    }

    /// <summary>
    /// Holds no state and has no members besides its empty public constructor.
    /// </summary>
    public class ConditionCollection
    {
        public ConditionCollection()
        {
        }
    }
}
