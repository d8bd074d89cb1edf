/*
 * Builds one data-dictionary field definition from a tag-delimited text and writes it to
 * HRMS_Fields. CreateInstance stores the text, resets a read cursor and pulls each element in a
 * fixed order through SplitValue, which only scans forward from that cursor; it then calls
 * GetReferenceInfo to look up the IDs of the referenced key and display fields. Insert combines
 * the parsed values, the looked-up IDs and a caller-set TableID into one HRMS_Fields row, plus
 * three PUB_ReportFieldMembers rows unless the type is uniqueidentifier. CreateInstance must run
 * before Insert, because Insert reads the name and data type it fills.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow{
using System;
using System.Data;
using Kingdee.ERP.HRMS.Data;

/// <summary>
/// 数据字典字段定义。
/// </summary>

public class DictField
{
	//XML节点常数
	private const string NAME_ = "name";
	private const string NAME_CHT_ = "name_cht";
	private const string NAME_EN_ = "name_en";
	private const string SYSTEM_NAME_ = "system_name";
	private const string DATATYPE_ = "datatype";
	private const string DATALENGTH_ = "datalength";
	private const string SCALOR_ = "scalor";
	private const string REF_TABLE_ = "ref_table";
	private const string REFERENCES_ = "references";
	private const string REFERENCESHOW_ = "referenceshow";
	private const string ALLOWNULL_ = "allownull";
	private const string INPUTTYPE_ = "inputtype";
	private const string REMARK_ = "remark";
	
	private System.Data.OleDb.OleDbConnection __adoConn;

	private string __strID;		
	private string __strTableID;	
	private string __strName;		
	private string _strName_CHT;
	private string _strName_EN;

	private string __strSystemName;
	private string __strDataType;	
	private	int __lngDataLength;	
	private int __lngScalor;
		
	private string __strReferenceTable;
	private string __strReferenceName;
	/// <summary>
	/// Set only by GetReferenceInfo, so it stays null when no reference table is given, and Insert
	/// then writes Guid.Empty.
	/// </summary>
	private string __strReferenceID;
	
	private string __strReferenceShowID;
	private string __strReferenceShowName;
	
	private bool __blnAllowNull;	
	private string __strInputType;	
	private string __strRemark;		
	private string __strXml;
	/// <summary>
	/// Read cursor into __strXml that every SplitValue call starts from and advances, so the tags
	/// must appear in the order CreateInstance asks for them.
	/// </summary>
	private	int __lngCurrentPos;
	
	public System.Data.OleDb.OleDbConnection	Connection{set{__adoConn = value;}} 
	public string	ID{get{return __strID;}set{__strID = value;}} 
	public string	TableID{get{return __strTableID;}set{__strTableID = value;}}
	public string	Name{get{return __strName;}set{__strName = value;}}
	public string   Name_CHT{get{return _strName_CHT;}set{_strName_CHT=value;}}
	public string   Name_EN {get{return _strName_EN;}set{_strName_EN=value;}}
	public string	SystemName{get{return __strSystemName;}set{__strSystemName = value;}} 
	public string	DataType{get{return __strDataType;}set{__strDataType = value;}}
	public int		DataLength{get{return __lngDataLength;}set{__lngDataLength = value;}}
	public int      Scalor {get{return __lngScalor;}set{__lngScalor=value;}}
	public string	ReferenceName{get{return __strReferenceName;}set{__strReferenceName = value;}}
	public string   ReferenceShowName{get{return __strReferenceShowName;}set{__strReferenceShowName = value;}}
	public bool		AllowNull{get{return __blnAllowNull;}set{__blnAllowNull = value;}}
	public string	InputType{get{return __strInputType;}set{__strInputType = value;}}
	public string	Remark{get{return __strRemark;}set{__strRemark = value;}}

	public DictField()
	{
	}
	
	public void CreateInstance(string xmlString)
	{
		__strXml = xmlString;
		// Resetting the cursor lets a second CreateInstance call on the same object parse its new
		// text from the start.
		__lngCurrentPos = 0;

		// A tag that appears before one already read is never found, because the search starts
		// past it, and its value comes back as "".
		__strName = SplitValue(DictField.NAME_);		
		_strName_CHT = SplitValue(DictField.NAME_CHT_);
		_strName_EN = SplitValue(DictField.NAME_EN_);
		__strSystemName = SplitValue(DictField.SYSTEM_NAME_);
		__strDataType = SplitValue(DictField.DATATYPE_);

		// A missing element yields "", and Convert.ToInt32("") throws FormatException; the same
		// holds for scalor.
		__lngDataLength = System.Convert.ToInt32(SplitValue(DictField.DATALENGTH_));
		__lngScalor = System.Convert.ToInt32(SplitValue(DictField.SCALOR_));
		
		__strReferenceTable = SplitValue(DictField.REF_TABLE_);
		__strReferenceName = SplitValue(DictField.REFERENCES_);
		__strReferenceShowName = SplitValue(DictField.REFERENCESHOW_);
		
		// bool.Parse accepts only "True" or "False" in any case, so text such as "1" throws.
		__blnAllowNull = bool.Parse(SplitValue(DictField.ALLOWNULL_));		
		__strInputType = SplitValue(DictField.INPUTTYPE_);		
		__strRemark = SplitValue(DictField.REMARK_);
		
		//获取表间关系的ID
		this.GetReferenceInfo();
	}
	
	/// <summary>
	/// 插入表间关系
	/// </summary>
	public void Insert()
	{
		string lStrSql;			
		string nameCht, nameEn, allowNull;
		Guid refFieldId, refShowFieldId, tableId;			
		
		Guid fieldId;			
		// Each call makes a new GUID and overwrites ID, so calling Insert twice adds two separate
		// rows.
		fieldId = Guid.NewGuid();
		ID = fieldId.ToString();

		nameCht = _strName_CHT;
		nameEn = _strName_EN;
		//如果name = '唯一标识'，表示员工档案的唯一标识字段，专门处理，不受改了关联表的中英文名字的支持
		if (__strName.Trim() == "唯一标识")
		{
			nameCht = "唯一標識";
			nameEn = "Unique ID";
		}
		
		// Empty IDs map to Guid.Empty; text that is not in GUID format makes new Guid throw
		// FormatException.
		if (__strReferenceID == null || __strReferenceID == "")
		{
			refFieldId = Guid.Empty;
		}
		else
		{
			refFieldId = new Guid(__strReferenceID);
		}

		if (__strReferenceShowID == null || __strReferenceShowID == "")
		{
			refShowFieldId = Guid.Empty;
		}
		else
		{
			refShowFieldId = new Guid(__strReferenceShowID);
		}

		if (__strTableID == null || __strTableID == "")
		{
			tableId = Guid.Empty;
		}
		else
		{
			tableId = new Guid(__strTableID);
		}

		// AllowNull goes into the SQL text as a literal '1' or '0', and Built_in=1, IsLocked=1 and
		// ImpPaDisPlay=0 are fixed literals.
		allowNull = (this.__blnAllowNull) ? "1" : "0";
		
		// The ? markers are filled by position: 13 markers for 13 arguments, with the last
		// argument, Scalor, going to FWeiSu, so the argument order must follow the column list.
		lStrSql = @"INSERT HRMS_Fields(ID,Name,Name_CHT,Name_EN,sys_field_name_,DataType,DataLength,TableID,RefFieldID,RefShowFieldID,AllowNull,InputType,Remark,Built_in,FWeiSu,IsLocked,ImpPaDisPlay) VALUES(?,?,?,?,?,?,?,?,?,?,'" + allowNull + @"',?,?,1,?,1,0)";
		
		DbUtils.RunCommand(lStrSql, DbUtils.MakeGuidInParam("", fieldId),
			DbUtils.MakeNVarCharInParam("", __strName, 50),
			DbUtils.MakeNVarCharInParam("", nameCht, 100),
			DbUtils.MakeNVarCharInParam("", nameEn, 100),
			DbUtils.MakeNVarCharInParam("", __strSystemName, 50),
			DbUtils.MakeNVarCharInParam("", __strDataType, 50),
			DbUtils.MakeInt32InParam("", __lngDataLength),
			DbUtils.MakeGuidInParam("", tableId),
			DbUtils.MakeGuidInParam("", refFieldId),
			DbUtils.MakeGuidInParam("", refShowFieldId),
			DbUtils.MakeNVarCharInParam("", __strInputType, 50),
			DbUtils.MakeNVarCharInParam("", __strRemark, 500),
			DbUtils.MakeInt32InParam("", __lngScalor));

		//写入浮动字段报表关系表
		if (__strDataType.ToLower() != "uniqueidentifier")
		{
			//插入薪资档案浮动单笔报表对象关系
			int lIntStatus = 1;
			// All three rows use the same report name and field ID and differ only in Status,
			// which is 1, 2 and 4.
			lStrSql = @"INSERT PUB_ReportFieldMembers(FieldID,ReportName,Status) VALUES('" 
				+ this.ID + @"','CustomEmpDetailInfo'," + lIntStatus.ToString() + @")";
			DbUtils.RunCommand(lStrSql);

			//插入员工档案浮动单笔报表对象关系
			lIntStatus = 2;
			lStrSql = @"INSERT PUB_ReportFieldMembers(FieldID,ReportName,Status) VALUES('" 
				+ this.ID + @"','CustomEmpDetailInfo'," + lIntStatus.ToString() + @")";
			DbUtils.RunCommand(lStrSql);

			//插入员工职务浮动单笔报表对象关系
			lIntStatus = 4;
			lStrSql = @"INSERT PUB_ReportFieldMembers(FieldID,ReportName,Status) VALUES('" 
				+ this.ID + @"','CustomEmpDetailInfo'," + lIntStatus.ToString() + @")";
			DbUtils.RunCommand(lStrSql);
		}
	}

	/// <summary>
	/// 获取表间关系的ID
	/// </summary>
	private void GetReferenceInfo()
	{	
		// 获取参考表中字段的ID
		if (__strReferenceTable.Trim() != "")
		{
				// Joins fields to their table by the table's system name and keeps only rows whose
				// system field name equals the key name or the display name.
				string strSql = @"
					SELECT HRMS_Fields.ID AS ID, HRMS_Fields.sys_field_name_ AS sys_field_name_ 
					FROM HRMS_Fields INNER JOIN HRMS_Tables ON HRMS_Fields.TableID = HRMS_Tables.ID 
					WHERE (HRMS_Tables.sys_table_name = ?) 
					AND ((HRMS_Fields.sys_field_name_ = ?) OR (HRMS_Fields.sys_field_name_ = ?))
					";

				DataTable dt = null;
				DbUtils.RunSelectCommand(strSql, out dt,
					DbUtils.MakeNVarCharInParam("", __strReferenceTable, 50),
					DbUtils.MakeNVarCharInParam("", ReferenceName, 50),
					DbUtils.MakeNVarCharInParam("", ReferenceShowName, 50));
				for (int i = 0; i <= dt.Rows.Count -1; i++)
				{
					// Both sides are upper-cased, so case differences are ignored; if the key and
					// display names are equal, one row sets both IDs.
					if (dt.Rows[i]["sys_field_name_"].ToString().ToUpper()== ReferenceName.ToUpper())
					{
						this.__strReferenceID = dt.Rows[i]["ID"].ToString();
					}
					if (dt.Rows[i]["sys_field_name_"].ToString().ToUpper()== ReferenceShowName.ToUpper())
					{
						this.__strReferenceShowID = dt.Rows[i]["ID"].ToString();
					}
				}

				dt.Clear();

				// Throws unless both IDs were found, so CreateInstance fails for a reference that
				// cannot be looked up.
				if (this.__strReferenceID == null || this.__strReferenceID.Trim() == ""
					|| this.__strReferenceShowID == null || this.__strReferenceShowID.Trim() == "")
				{
					throw new Exception("the refrence is invalidate");
				}
		}
		else
		{
			// Without a reference table, both names become the literal text "NULL" and both IDs
			// stay null.
			ReferenceName = "NULL";
			ReferenceShowName = "NULL";
		}
	}
	
	private string SplitValue(string splitKey)
	{
		int start, end;
		string startString = "<" + splitKey + ">", endString = "</" + splitKey + ">";
		string result;
		
		// The search includes the closing '>', so looking for name does not match name_cht. If the
		// tag is missing, IndexOf gives -1 and start becomes the tag length minus one; for
		// example, with the cursor at 0 and "<name>", that is 5, which fails the check below.
		start = this.__strXml.IndexOf(startString, this.__lngCurrentPos) + startString.Length;

		if (start >= this.__lngCurrentPos + startString.Length)
		{
			this.__lngCurrentPos = start ;

			// If the closing tag is missing, end is -1 and Substring throws
			// ArgumentOutOfRangeException. The text between the tags is returned raw, with no
			// trimming or unescaping.
			end = this.__strXml.IndexOf(endString, this.__lngCurrentPos);
			this.__lngCurrentPos = end + endString.Length;
			result = this.__strXml.Substring(start, end - start);
		}
		else
		{
			result = "";
		}
		
		return result;
		
	}
}

}
