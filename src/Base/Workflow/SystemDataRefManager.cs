/*
 * Holds one list of ISystemDataRef entries keyed by Index and renders system data as TreeViewData
 * XML for a tree control. On first access, the Instance getter creates the single instance under a
 * lock and registers 19 built-in entries. Register rejects duplicate Index values, and the indexer
 * returns NewInstance of the entry with a matching Index. GetSysDataXml combines the registered
 * entries, employee-table fields queried from hrms_fields and hrms_tables, the tenure branch from
 * GetSysDataEx, and a fixed applicant resume branch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.BusinessFacade.BaseBO;

using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.BusinessFacade.BaseBO.BaseBO.Table;
using Kingdee.ERP.HRMS.Data;
using System.Data;
using Kingdee.Phoenix.DataEntity.Query;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Common.Utils;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
  /// <summary>
  /// 系统引用数据管理器
  /// </summary>
  public class SystemDataRefManager
  {
    #region 内部变量
    private static SystemDataRefManager instance = null;
    private static readonly object syncRoot = new object();
    /// <summary>
    /// List returns this same ArrayList, so changes a caller makes to it change the manager's
    /// entries.
    /// </summary>
    private ArrayList systemRefMapping = new ArrayList();
    #endregion

    #region 构造函数
    private SystemDataRefManager()
    {
    }
    #endregion

    #region 公共属性
    /// <summary>
    /// 获取唯一实例
    /// </summary>
    public static SystemDataRefManager Instance
    {
      get
      {
        // The lock is taken on every access, not only on creation, so no thread receives the
        // instance before all registrations run.
        lock (syncRoot)
        {
        if (instance == null)
        {
          instance = new SystemDataRefManager();
          instance.Register(new EmployeeNameRef());
          instance.Register(new JobNameRef());
          instance.Register(new DepartmentNameRef());
          instance.Register(new PositionNameRef());
          instance.Register(new EmployeeEntryDateRef());
          instance.Register(new SystemDateRef());
          instance.Register(new EmployeeInDueDateRef());
          instance.Register(new EmployeeProbationTermRef());
          instance.Register(new EmployeeJobLevelRef());
          instance.Register(new EmployeeTitleRef());
          instance.Register(new EmployeeSalaryRef());
          instance.Register(new EmployeeContractDeadLine());
          instance.Register(new VacationDataRef());
          instance.Register(new ExtendDataRef());
          instance.Register(new TransferOutDataRef());
          instance.Register(new PositionPropertyNameRef());
          instance.Register(new DepartmentFullNameRef());
          instance.Register(new EmployeeMothballManpowerRef());
          instance.Register(new InterviewerInfoDataRef());
        }
        return instance;
        }
      }
    }

    /// <summary>
    /// 通过序号获取系统引用类型的一个新实例
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ISystemDataRef this[int index]
    {
      get
      {
        // A linear scan by Index that returns null when no entry matches.
        foreach (ISystemDataRef item in systemRefMapping)
        {
          if (item.Index == index)
            return item.NewInstance;
        }
        return null;
      }
    }
    #endregion

    #region 公共方法
    /// <summary>
    /// 获取所有的系统引用数据项
    /// </summary>
    /// <returns></returns>
    public ArrayList List()
    {
      return systemRefMapping;
    }

    /// <summary>
    /// 在管理器里注册一个ISystemDataRef类型的实例
    /// </summary>
    /// <param name="dataRef"></param>
    public void Register(ISystemDataRef dataRef)
    {
      // When an Index is already registered, this throws ArgumentException before adding anything,
      // so the list keeps only unique indexes.
      foreach (ISystemDataRef item in systemRefMapping)
      {
        if (item.Index == dataRef.Index)
        {
          throw new ArgumentException(HRResource.GetResource("系统信息引用的索引不能重复！", "009004025602"));
        }
      }
      systemRefMapping.Add(dataRef);
    }
    #endregion

    #region 私有方法

    /// <summary>
    /// 将系统数据转换为XML（以便用于目录树控件）
    /// </summary>
    /// <param name="cultureName"></param>
    /// <returns></returns>
    public string GetSysDataXml(string cultureName)
    {
      StringBuilder sbTreeXml = new StringBuilder("");
      sbTreeXml.Append("<TreeViewData>");
      // The root has ID '*' and contains '*0' for common data and '*1' for extended data. '*1' in
      // turn holds '**1', '**2' and '**3', and the two closing tags at the end close '*1' and then
      // the root.
      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("系统数据", "009004025603") + "' ID='*'>");

      #region （一）常用数据节点处理
      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("常用数据", "009004025604") + "' ID='*0'>");
      for (int i = 0; i < systemRefMapping.Count; i++)
      {
        ISystemDataRef sysData = systemRefMapping[i] as ISystemDataRef;
        // Entries with Index 14 or 100 are left out of the common data node.
        if (sysData.Index == 14 || sysData.Index == 100)
          continue;

        string sName;
        // "en" picks Name_EN and "zh-cht" picks Name_CHT; any other culture falls back to Name.
        // The table branches below use a different rule, where only "zh-chs" gives Name.
        switch (cultureName)
        {
          case "en":
            { sName = sysData.Name_EN; } break;
          case "zh-cht":
            {
              sName = sysData.Name_CHT;
            }break;
          default:
            sName = sysData.Name;
            break;
        }

        // Each entry's Index is used as both its node ID and its Tag.
        sbTreeXml.Append("<TreeNode Text='" + sName + "' ID='" + sysData.Index + "' Tag='" + sysData.Index + "'></TreeNode>");
      }
      #endregion

      sbTreeXml.Append("</TreeNode>");

      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("扩展数据", "009004025605") + "' ID='*1'>");

      #region （二）员工基本信息节点处理
      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("员工基本信息", "009004025606") + "' ID='**1'>");
      // Selects fields of non-view employee tables with TableType 1, excluding the em_id, id and
      // userid columns and any table matching HM_Em_Work%Info or wf_biz%. FieldSysName joins field
      // and table with '$', for example "Name$HM_Employees". Ordering by table keeps each table's
      // rows together.
      string sql = @"select a.Name as FieldName,a.Name_EN as FieldName_EN,a.Name_CHT as FieldName_CHT,
								b.Name as TableName,b.Name_EN as TableName_EN,b.Name_CHT as TableName_CHT,a.FIsWorkFlowLock,
								b.sys_table_name as TableSysName,a.sys_field_name_ + '$' + b.sys_table_name  as FieldSysName,a.reffieldid,a.refshowfieldid
							from hrms_fields a
								inner join hrms_tables b on b.id=a.tableid
							where a.sys_field_name_ <> 'em_id' and a.sys_field_name_ <> 'id' and a.sys_field_name_ <> 'userid' 
								and b.category='Human.Employee' and b.TableType=1 and b.isview=0
								and b.sys_table_name not like 'HM_Em_Work%Info'
								and b.sys_table_name not like 'wf_biz%'
							order by b.sys_table_name";
      DataTable dbTable = null;
      DbUtils.RunSelectCommand(sql, out dbTable);
      // When the query returns no table, the employee node is written with no children.
      if (dbTable != null)
      {
        // "zh-chs" maps to Name and "zh-cht" to Name_CHT; every other culture, including "en",
        // maps to Name_EN. The result is used as a suffix on "Table" and "Field" column names.
        string fieldName = (cultureName == "zh-chs" ? "Name" : (cultureName == "zh-cht" ? "Name_CHT" : "Name_EN"));

        // Records the tables already written. Only the first row of each table opens a node, and
        // Select then gathers all of that table's fields; for example, three HM_Employees rows
        // produce one table node with three children.
        Hashtable hsTableName = new Hashtable();
        foreach (DataRow row in dbTable.Rows)
        {
          string sysTableName = row["TableSysName"].ToString();
          if (!hsTableName.ContainsKey(sysTableName))
          {
            sbTreeXml.Append("<TreeNode Text='" + System.Security.SecurityElement.Escape(row["Table" + fieldName].ToString()) + "' ID='" + sysTableName + "'>");
            DataRow[] rows = dbTable.Select("TableSysName='" + sysTableName + "'");
            foreach (DataRow subRow in rows)
            {
              // The Tag combines the lock and reference states. A lock flag of "1" with both
              // reference ids set gives "RefLock", and an unlocked field with a missing reference
              // id gives "UnRefUnLock".
              bool isWorkFlowLock = (subRow["FIsWorkFlowLock"].ToString() == "1" ? true : false);                       //是否被工作流锁定
              bool isRef = !(subRow["reffieldid"] is DBNull) && !(subRow["refshowfieldid"] is DBNull);                   //是否为引用类型

              string strTag = "";
              if (isWorkFlowLock)         //被工作流锁定
              {
                if (isRef)                 //是引用类型 
                {
                  strTag = "RefLock";
                }
                else                      //不是引用类型 
                {
                  strTag = "UnRefLock";
                }
              }
              else                  //不是工作流锁定
              {
                if (isRef)                 //是引用类型 
                {
                  strTag = "RefUnLock";
                }
                else                      //不是引用类型 
                {
                  strTag = "UnRefUnLock";
                }
              }

              sbTreeXml.Append("<TreeNode Text='" + System.Security.SecurityElement.Escape(subRow["Field" + fieldName].ToString()) + "' ID='" + subRow["FieldSysName"].ToString() + "' Tag='" + strTag + "'></TreeNode>");
            }
            // HM_Employees also gets a highest-diploma node whose ID points at a column of a view
            // rather than a table field.
            if (sysTableName == "HM_Employees")
            {
              sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("最高学历", "009004025607") + "' ID='V_HM_EM_TOPDiplomaDetail.DiplomaType' Tag='TOPDiploma'></TreeNode>");
            }
            sbTreeXml.Append("</TreeNode>");

            hsTableName.Add(sysTableName, sysTableName);
          }
          
        } 
      }
      sbTreeXml.Append("</TreeNode>");
      #endregion


      // The tenure branch '**2' sits inside '*1' after the employee node.
      sbTreeXml.Append(GetSysDataEx(cultureName));
      // The applicant resume branch has fixed children, and each child's ID is "interviewee."
      // followed by its Tag.
      sbTreeXml.Append(@"<TreeNode Text='" + HRResource.GetResource("应聘人简历信息", "009004054373") + @"' ID='**3'>
                        <TreeNode Text='" + HRResource.GetResource("应聘人姓名", "009004054374") + @"' ID='interviewee.name' Tag='name'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("应聘职位", "009004054375") + @"' ID='interviewee.position' Tag='position'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("应聘部门", "009004054376") + @"' ID='interviewee.department' Tag='department'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("性别", "009004027023") + @"' ID='interviewee.sex' Tag='sex'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("出生年月", "009004054377") + @"' ID='interviewee.birthday' Tag='birthday'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("毕业院校", "009004054378") + @"' ID='interviewee.college' Tag='college'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("最高学历", "009004025607") + @"' ID='interviewee.education' Tag='education'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("专业", "009004054379") + @"' ID='interviewee.specialty' Tag='specialty'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("证件", "009004054380") + @"' ID='interviewee.licence' Tag='licence'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("教育背景", "009004054381") + @"' ID='interviewee.schoolrecord' Tag='schoolrecord'></TreeNode>
                        <TreeNode Text='" + HRResource.GetResource("工作经历", "009004054382") + @"' ID='interviewee.workrecord' Tag='workrecord'></TreeNode>
                        </TreeNode>");
      sbTreeXml.Append("</TreeNode>");
      sbTreeXml.Append("</TreeNode>");
      sbTreeXml.Append("</TreeViewData>");
      return sbTreeXml.ToString();
    }


    /// <summary>
    /// 获取任职信息的系统数据
    /// </summary>
    /// <param name="cultureName"></param>
    /// <returns></returns>
    private string GetSysDataEx(string cultureName)
    {
      // Picks named fields from the speciality tables and four HM_Em_WorkInfo fields. Here the ID
      // joins table and field with '.', unlike the '$' form in GetSysDataXml.
      string sql = @"select a.Name,a.Name_EN,a.Name_CHT,b.sys_table_name+'.'+a.sys_field_name_  as tablefield,a.reffieldid,a.refshowfieldid
							from hrms_fields a
							inner join hrms_tables b on b.id=a.tableID
							where 
								(b.sys_table_name='HM_EM_Speciality_Category' and a.sys_field_name_ = 'Name') or
								(b.sys_table_name='HM_EM_Speciality_Level'and a.sys_field_name_ = 'Name') or
								(b.sys_table_name='HM_EM_Speciality_Employee' and a.sys_field_name_ = 'AwardDate') or 
								(b.sys_table_name='HM_Em_WorkInfo' and a.sys_field_name_  in('type_','enterdate','InJobDate','FInJobLevelDate'))
							";
      DataTable dbTable = null;
      DbUtils.RunSelectCommand(sql, out dbTable);

      StringBuilder sbTreeXml = new StringBuilder("<TreeNode Text='" + HRResource.GetResource("员工任职信息", "009004025608") + "' ID='**2'>");

      string fieldName = (cultureName == "zh-chs" ? "Name" : (cultureName == "zh-cht" ? "Name_CHT" : "Name_EN"));

      foreach (DataRow row in dbTable.Rows)
      {
        // Every field in this branch carries a lock tag: "RefLock" when both reference ids are
        // present, otherwise "UnRefLock".
        bool isRef = !(row["reffieldid"] is DBNull) && !(row["refshowfieldid"] is DBNull);             //是否为引用类型
        string strTag = "";
        if (isRef)                 //是引用类型 
        {
          strTag = "RefLock";
        }
        else                      //不是引用类型 
        {
          strTag = "UnRefLock";
        }

        sbTreeXml.Append("<TreeNode Text='" + System.Security.SecurityElement.Escape(row[fieldName].ToString()) + "' ID='" + row["tablefield"].ToString() + "' Tag='" + strTag + "'></TreeNode>");
      }

      // Two fixed nodes read from a report view and carry Tag '0'.
      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("企业服务年限", "009004025609") + "' ID='v_Report_WorkInfo.ServicePeriod' Tag='0'></TreeNode>");
      sbTreeXml.Append("<TreeNode Text='" + HRResource.GetResource("所在公司", "009004025610") + "' ID='v_Report_WorkInfo.CompanyName' Tag='0'></TreeNode>");
      sbTreeXml.Append("</TreeNode>");

      return sbTreeXml.ToString();
    }

    #endregion

  }
}
