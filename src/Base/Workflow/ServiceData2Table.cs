/*
 * Builds an XML table description from the field rows of an HR service, creates a dictionary table
 * from it, and registers that table as a workflow business object. The static Load builds an
 * instance, whose constructor fetches the service's variant rows, and then runs the private Load
 * through a JobTransaction. The private Load calls GetXmlSchema, which picks the table's system
 * name and field mapping and then writes one or two field elements per row through AppendFieldType
 * and the AppendField4* helpers. m_mapping is set inside GetXmlSchema before any field is written,
 * and AppendFieldSysName reads it. Afterwards ServiceFactory links the service to the new table
 * id.
 */
using System;
using System.Text;
using System.Web;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Common.Schedule;
using System.Data;
using Kingdee.ERP.HRMS.Human;
using Kingdee.ERP.HRMS.BusinessFacade.BaseSystem;
using Kingdee.Erp.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.FormSchemaBF;

using Kingdee.Phoenix.DataEntity.Query;
using Kingdee.BOS.SystemFramework;
using Kingdee.ERP.HRMS.Common.Utils;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
  /// <summary>
  /// 根据HRService数据表构建工作流业务对象字典表
  /// </summary>
  public class ServiceData2Table
  {
    /// <summary>
    /// Suffix for the names of Guid-typed fields and for em_name; for example, a variant named
    /// "Dept" produces the field "DeptID".
    /// </summary>
    public const string EntityIDName = "ID";

    /// <summary>
    /// One row per field variant of the service; each row becomes a ProcessServiceVariant when the
    /// schema is built.
    /// </summary>
    private DataTable m_processServiceVariant;
    /// <summary>
    /// Its Name sets em_name and picks the single Guid field that references the employee table.
    /// </summary>
    private ProcessServiceVariant m_bizObejct;
    private Service m_service;
    private string m_table;
    /// <summary>
    /// Stays null unless GetXmlSchema finds a table; while it is null, every field gets an empty
    /// system_name.
    /// </summary>
    private ProcessDictionaryMapping m_mapping;//域间对应关系

    public ServiceData2Table(Service service, ProcessServiceVariant bizObejct, string tableName)
    {
      m_service = service;
      m_bizObejct = bizObejct;
      m_table = tableName;
      // The variant rows are loaded here, at construction, before the transaction in Load starts.
      m_processServiceVariant = ProcessServiceVariantFactory.Instance.GetProcessServiceVariantList(service.ID);
    }

    /// <summary>
    /// 实施方法
    /// </summary>
    /// <param name="service">数据字典对应的HRMS业务部件</param>
    /// <param name="bizObejct">业务对象的主键信息</param>
    /// <param name="tableName">数据表名</param>
    public static void Load(Service service, ProcessServiceVariant bizObejct, string tableName)
    {
      ServiceData2Table serviceData2Table = new ServiceData2Table(service, bizObejct, tableName);

      // The private Load is passed as a delegate, so schema creation, business object insertion
      // and the ServiceFactory update all run inside one RunInTransaction call.
      JobTransaction scheduler = new JobTransaction();
      RunInTransactionDelegate tran = new RunInTransactionDelegate(serviceData2Table.Load);
      scheduler.RunInTransaction(tran);
    }

    /// <summary>
    /// 创建XmlSchema
    /// </summary>
    /// <returns>返回生成的XmlSchema</returns>
    public string GetXmlSchema()
    {
      StringBuilder buffer = new StringBuilder();
      buffer.Append("<table> <tabledesc><name>");
      buffer.Append(m_table);
      buffer.Append("</name>");
      string tableId;
      // Guid.ToString yields lower-case hex, so ToUpper is needed for any case in GetTableSysName
      // to match its upper-case literals.
      string sysTableName = GetTableSysName(m_service.ID.ToString().ToUpper(), out tableId);
      // The service has no fixed entry, so the service's own Table supplies the system name and
      // the mapping. Without a Table, both stay empty.
      if (sysTableName == null)
      {
        Table table = m_service.Table;
        if (table != null)
        {
          m_mapping = new ProcessDictionaryMapping(m_service);
          buffer.Append("<system_name>");
          buffer.Append(table.SysName);
          buffer.Append("</system_name>");
        }
        else
        {
          buffer.Append("<system_name></system_name>");
        }
      }
      else
      {
        // This is a known service: the mapping is built against the fixed table id, and the fixed
        // system name is written in every case.
        if (tableId != null)
        {
          Table table = new Table(new Guid(tableId));
          if (table != null)
          {
            m_mapping = new ProcessDictionaryMapping(m_service, table);
          }
        }
        buffer.Append("<system_name>");
        buffer.Append(sysTableName);
        buffer.Append("</system_name>");
      }
      buffer.Append("<em_name>");
      // For example, a business object named "Employee" gives em_name "EmployeeID".
      buffer.Append(m_bizObejct.Name + EntityIDName);
      buffer.Append("</em_name>");
      // The same fixed category id is written for every generated table.
      buffer.Append("<categoryid>95181B20-B4B2-4FB7-816C-2C1454A0AB6B</categoryid>");
      buffer.Append("</tabledesc>");
      buffer.Append("<fielddesc>");

      // Each row adds one field element, or two for Position, Employee and OrganizationalUnit. An
      // unsupported data type throws and ends the whole schema build.
      foreach (DataRow row in m_processServiceVariant.Rows)
      {
        ProcessServiceVariant keyData = new ProcessServiceVariant(row);
        AppendFieldType(buffer, keyData);
      }

      buffer.Append("</fielddesc>");
      buffer.Append("</table>");
      return buffer.ToString();
    }

    /// <summary>
    /// Maps seven fixed service ids to a system table name and table id. Any other id returns null
    /// and leaves tableId null, which sends GetXmlSchema to the service's own Table. The input must
    /// be upper case.
    /// </summary>
    private string GetTableSysName(string serviceId, out string tableId)
    {
      string sysName = null;
      tableId = null;
      switch (serviceId)
      {
        case "0FD0D226-6C6C-47DF-83E0-CC138203C18B":
          {
            tableId = "F05AEF23-7ECC-4BA6-BB6C-B16C8B6842D0";
            sysName = "Wf_biz_EmployeeIndueInfo";
            break;
          }
        case "E868EBFA-3527-46DD-90E3-1B19B05F4BEA":  
          {
            tableId = "D14935A1-CEED-424A-A195-829D9BD591CF";
            sysName = "Wf_biz_ConfirmVacationInfo";
            break;
          }
        case "859816B9-5CB7-4B6D-9D06-63E61AF0F06D":
          {
            tableId = "6525F732-64BF-4466-A993-CD9CF462C89A";
            sysName = "Wf_biz_DimissionInfo";
            break;
          }
        case "01BE7EE3-81FA-4542-BB1C-82C2477F428C":
          {
            tableId = "AF00948B-C645-4C23-B162-2D3B8812F91B";
            sysName = "Wf_biz_RetireInfo";
            break;
          }
        case "E0C8A753-D8E6-4224-AF80-9751D09A2120":
          {
            tableId = "9EC564A9-7B6C-4E72-B009-45803D2CEEA1";
            sysName = "Wf_biz_FireInfo";
            break;
          }
        case "F0BE0253-9325-49BD-810F-7D81A5FAFD55":
          {
            tableId = "1A3B7D50-A026-4FFA-A3AB-1584B2BE5185";
            sysName = "Wf_biz_VacationInfo";
            break;
          }
        case "B313C077-9F2E-4229-A385-88F26E8A8383":
          {
            tableId = "34150C0A-7F18-4B44-B889-3164BB7BE347";
            sysName = "Wf_biz_RedployInfo";
            break;
          }
      }
      return sysName;
    }

    /// <summary>
    /// 装载数据（执行创建工作表的过程）
    /// </summary>
    private void Load()
    {
      // The schema is built first because building it also sets m_mapping. CreateTable returns the
      // new table id as a string, and new Guid throws if that string is not a GUID.
      string schemXml = GetXmlSchema();
      string id = HRDictionary.CreateTable(DbUtils.ConnectionString, schemXml, m_service.ID.ToString());

      //构造工作流业务对象
      Guid tableId = new Guid(id);
      // The connection comes from the HTTP session, so this step needs a current request that has
      // ConnectionInfo stored.
      KDConnectionInfo conn = (KDConnectionInfo)HttpContext.Current.Session["ConnectionInfo"];
      // The business object and its New operation are inserted only when IsExist reports nothing
      // for this table id, so a repeated load adds neither of them again.
      if(!BusinessObject.IsExist(conn, tableId.ToString()))
      {
        BusinessObject bizObject = new BusinessObject();
        // The business object id reuses the service id. The operation below uses that same id both
        // as its own ID and as its BizObjId.
        bizObject.ID = m_service.ID.ToString();
        bizObject.IsSysData = 0;
        bizObject.Name = m_table;
        bizObject.Code = m_table;
        bizObject.Table = tableId.ToString();
        bizObject.ClassName = "";
        bizObject.AssemblyName = "";
        bizObject.Alias = m_table;
        bizObject.BusinessTypeID = "083f00f6-8b2c-485c-a01e-cbbf74e807dd";
        bizObject.Add(conn, null);


        //向工作流操作表中插入操作的数据

        Operate operate = new Operate();
        // Registers one "New" operation with type 0, sequence 0 and an empty Guid as its method
        // id.
        operate.ID = bizObject.ID;
        operate.Alias = HRResource.GetResource("新建申请", "009004049974");
        operate.OperateType = 0;
        operate.Sequence = 0;
        operate.Url = "tempurl";
        operate.Name = "New";
        operate.BizObjId = bizObject.ID;
        operate.BOMethodId = Guid.Empty.ToString();
        operate.Description = "";
        operate.Add(conn, null);
      }

      SaveMapping(tableId);


      // This runs whether or not a business object was just inserted, so the service always points
      // at the table returned by CreateTable.
      ServiceFactory.Instance.SetTable(m_service, tableId);

    }//方法结束

    /// <summary>
    /// 保存域间的对应关系
    /// </summary>
    /// <param name="tableId">新数据字典对应的表ID</param>
    protected void SaveMapping(Guid tableId)
    {
    }

    /// <summary>
    /// 根据字段类型和互相关联的域（假如不为空）向XmlSchema中插入节点
    /// </summary>
    /// <param name="buffer">Xml构造器</param>
    /// <param name="keyData">源字段信息</param>
    protected void AppendFieldType(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      // Position, Employee and OrganizationalUnit each produce two fields: a uniqueidentifier
      // named Name plus "ID" and an nvarchar(50) named Name. For example, "Dept" gives "DeptID"
      // and "Dept". Plain strings get length 1024, and any type not listed throws
      // NotImplementedException.
      if (keyData.DataType == DataType.Position || keyData.DataType == DataType.Employee || keyData.DataType == DataType.OrganizationalUnit)
      {
        AppendField4Guid(buffer, keyData);
        AppendField4String(buffer, keyData, 50);
      }
      else if (keyData.DataType == DataType.Guid)
      {
        AppendField4Guid(buffer, keyData);
      }
      else if (keyData.DataType == DataType.Integer)
      {
        AppendField4Int32(buffer, keyData);
      }
      else if (keyData.DataType == DataType.DateTime)
      {
        AppendField4DateTime(buffer, keyData);
      }
      else if (keyData.DataType == DataType.Decimal)
      {
        AppendField4Decimal(buffer, keyData);
      }
      else if (keyData.DataType == DataType.String)
      {
        AppendField4String(buffer, keyData, 1024);
      }
      else
      {
        throw new NotImplementedException(HRResource.GetResource("不支持的数据类型！", "009004025523"));
      }
    }

    /// <summary>
    /// 插入系统目录树中的名称
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="keyData"></param>
    protected void AppendFieldSysName(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      // The paired Guid and string fields both look up the same keyData, so they receive the same
      // system name. When the lookup returns null, the element is empty.
      if (m_mapping != null)
      {
        TableField mapping = m_mapping.LookFor(keyData);
        buffer.Append("<system_name>");
        buffer.Append(mapping != null ? mapping.SysName : string.Empty);
        buffer.Append("</system_name>");
      }
      else
      {
        buffer.Append("<system_name></system_name>");
      }
    }

    /// <summary>
    /// An nullable nvarchar field with a textbox input. The caller chooses the length, which is 50
    /// or 1024.
    /// </summary>
    protected void AppendField4String(StringBuilder buffer, ProcessServiceVariant keyData, int length)
    {
      buffer.Append("<field>");
      AppendFieldName(buffer, keyData, "");
      AppendFieldSysName(buffer, keyData);
      buffer.Append("<datatype>nvarchar</datatype>");
      buffer.Append("<datalength>");
      buffer.Append(length);
      buffer.Append("</datalength>");
      buffer.Append("<scalor>0</scalor>");
      buffer.Append("<ref_table></ref_table>");
      buffer.Append("<references></references>");
      buffer.Append("<referenceshow></referenceshow>");
      buffer.Append("<allownull>true</allownull>");
      buffer.Append("<inputtype>textbox</inputtype>");
      buffer.Append("<remark></remark>");
      buffer.Append("</field>");
    }

    /// <summary>
    /// A nullable datetime field with datalength 8 and no reference.
    /// </summary>
    protected void AppendField4DateTime(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      buffer.Append("<field>");
      AppendFieldName(buffer, keyData, "");
      AppendFieldSysName(buffer, keyData);
      buffer.Append("<datatype>datetime</datatype>");
      buffer.Append("<datalength>8</datalength>");
      buffer.Append("<scalor>0</scalor>");
      buffer.Append("<ref_table></ref_table>");
      buffer.Append("<references></references>");
      buffer.Append("<referenceshow></referenceshow>");
      buffer.Append("<allownull>true</allownull>");
      buffer.Append("<inputtype>textbox</inputtype>");
      buffer.Append("<remark></remark>");
      buffer.Append("</field>");
    }
    /// <summary>
    /// A nullable int field with datalength 4.
    /// </summary>
    protected void AppendField4Int32(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      buffer.Append("<field>");
      AppendFieldName(buffer, keyData, "");
      AppendFieldSysName(buffer, keyData);
      buffer.Append("<datatype>int</datatype>");
      buffer.Append("<datalength>4</datalength>");
      buffer.Append("<scalor>0</scalor>");
      buffer.Append("<ref_table></ref_table>");
      buffer.Append("<references></references>");
      buffer.Append("<referenceshow></referenceshow>");
      buffer.Append("<allownull>true</allownull>");
      buffer.Append("<inputtype>textbox</inputtype>");
      buffer.Append("<remark></remark>");
      buffer.Append("</field>");
    }
    /// <summary>
    /// A decimal field with datalength 10 and scalor 2.
    /// </summary>
    protected void AppendField4Decimal(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      buffer.Append("<field>");
      AppendFieldName(buffer, keyData, "");
      AppendFieldSysName(buffer, keyData);
      buffer.Append("<datatype>decimal</datatype>");
      buffer.Append("<datalength>10</datalength>");
      buffer.Append("<scalor>2</scalor>");
      buffer.Append("<ref_table></ref_table>");
      buffer.Append("<references></references>");
      buffer.Append("<referenceshow></referenceshow>");
      buffer.Append("<allownull>true</allownull>");
      buffer.Append("<inputtype>textbox</inputtype>");
      buffer.Append("<remark></remark>");
      buffer.Append("</field>");
    }
    /// <summary>
    /// The "id" type makes AppendFieldName add the ID suffix to all three names.
    /// </summary>
    protected void AppendField4Guid(StringBuilder buffer, ProcessServiceVariant keyData)
    {
      buffer.Append("<field>");
      AppendFieldName(buffer, keyData, "id");
      AppendFieldSysName(buffer, keyData);
      buffer.Append("<datatype>uniqueidentifier</datatype>");
      buffer.Append("<datalength>36</datalength>");
      buffer.Append("<scalor>0</scalor>");
      // Only the variant whose Name equals the business object's Name is tied to
      // hm_employees.EM_ID and shows Name. Every other Guid field has empty reference elements.
      if (keyData.Name == m_bizObejct.Name)
      {
        buffer.Append("<ref_table>hm_employees</ref_table>");
        buffer.Append("<references>EM_ID</references>");
        buffer.Append("<referenceshow>Name</referenceshow>");
      }
      else
      {
        buffer.Append("<ref_table></ref_table>");
        buffer.Append("<references></references>");
        buffer.Append("<referenceshow></referenceshow>");
      }
      buffer.Append("<allownull>true</allownull>");
      buffer.Append("<inputtype>textbox</inputtype>");
      buffer.Append("<remark></remark>");
      buffer.Append("</field>");
    }



    /// <summary>
    /// With type "id", the suffix is added to the Chinese, traditional and English names alike; for
    /// example, Name_EN "Department" becomes "DepartmentID". Any other type, and callers pass "",
    /// writes the names unchanged.
    /// </summary>
    public void AppendFieldName(StringBuilder buffer, ProcessServiceVariant keyData, string type)
    {
      switch (type)
      {
        case "id":
          {
            buffer.Append("<name>");
            buffer.Append(keyData.Name + EntityIDName);
            buffer.Append("</name>");
            buffer.Append("<name_cht>");
            buffer.Append(keyData.Name_CHT + EntityIDName);
            buffer.Append("</name_cht>");
            buffer.Append("<name_en>");
            buffer.Append(keyData.Name_EN + EntityIDName);
            buffer.Append("</name_en>");
            break;
          }
        default:
          {
            buffer.Append("<name>");
            buffer.Append(keyData.Name);
            buffer.Append("</name>");
            buffer.Append("<name_cht>");
            buffer.Append(keyData.Name_CHT);
            buffer.Append("</name_cht>");
            buffer.Append("<name_en>");
            buffer.Append(keyData.Name_EN);
            buffer.Append("</name_en>");
            break;
          }
      }

    }

  }
}
