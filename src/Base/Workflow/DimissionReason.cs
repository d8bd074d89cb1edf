/*
 * Reads dimission-reason code records from HM_EM_Code_DimmissionReason and sets their isneveruse
 * flag. An instance is filled from a given DataRow or by querying its ID, and NullObj is true when
 * that ID is empty, the string constructor is used or no row matches. The static members return
 * whole tables: the list ordered by index_, the types taken from HR_Base_Item for one item-class
 * table, and every reason left-joined to its type.
 */
namespace Kingdee.ERP.HRMS.Base.Workflow {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Kingdee.ERP.HRMS.Data;

	/// <summary>
	/// 离职原因
	/// </summary>
	public	class	DimissionReason
	{
		protected Guid m_id;
		private string m_code;
		private string m_name = "";
		private string m_description;
		/// <summary>
		/// Kept as text and parsed on each read of Index.
		/// </summary>
		private string m_index;
		private bool m_newObj;
	

		public DimissionReason()
		{

		}

		public DimissionReason(Guid reasonid)
		{
			m_id=reasonid;
			if (!m_id.Equals(Guid.Empty))
			{
				IntiDimissionReason();
			}
			else
			{
				m_newObj=true;
			}
		}

		public DimissionReason(string code)
		{
			m_id=Guid.Empty ;
			m_newObj = true;
		}

		public DimissionReason(DataRow dataRow)
		{
			// The row must have an ID column in GUID format, or new Guid throws.
			m_id = new Guid(dataRow["ID"].ToString());
			IntiDimissionReason(dataRow);
		}

		public bool NullObj
		{
			get { return m_newObj; }
		}

		private void IntiDimissionReason(DataRow _DimissionReason)
		{

            if (_DimissionReason["name"]==null)
            {
				m_name = "";
				
            }
            else
            {
				// A database NULL comes back as DBNull, whose ToString is empty, so Name is "" in
				// that case too.
				m_name = _DimissionReason["name"].ToString();
				
            }
			
			m_code = _DimissionReason["Code"].ToString();
			m_description = _DimissionReason["Description"].ToString();
			m_index = _DimissionReason["Index_"].ToString();
			
		}

		private void IntiDimissionReason()
		{
			string sql = "SELECT *  FROM HM_EM_Code_DimmissionReason where id = ?";
			DataTable dt;

			DbInfo db = new DbInfo();
			db.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("", m_id));
			// With no matching row the fields keep their defaults and the object is flagged as
			// new.
			if (dt.Rows.Count <= 0)
			{
				m_newObj = true;
				return;
			}
			DataRow dr = dt.Rows[0];

			IntiDimissionReason(dr);
		}

		public Guid ID
		{
			get{ return m_id; }
		}

		public string Name
		{
			get{ return m_name; }
		}

		public string Code
		{
			get { return m_code; }
		}

		public string Description
		{
			get { return m_description; }
		}

		public int Index
		{
			get
			{
				// Empty or null text gives -1; otherwise "3" gives 3, and non-numeric text makes
				// int.Parse throw.
				if ((m_index != null) && (m_index != string.Empty))
					return int.Parse(m_index);
				else
					return -1;
			}
		}

		public static DimissionReason GetDimissionReason(Guid reasonid)
		{
			string sql = "SELECT *  FROM HM_EM_Code_DimmissionReason where id = ?";
			DataTable dt;

			DbInfo db = new DbInfo();
			db.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("", reasonid));
			// Returns null when nothing matches, whereas the Guid constructor returns an object
			// with NullObj set.
			if (dt.Rows.Count <= 0)
				return null;

			return new DimissionReason(dt.Rows[0]);
		}

		public static DataTable List()
		{
			string sql = "SELECT *  FROM HM_EM_Code_DimmissionReason order by index_";
			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(sql, out dt);
			return dt;
		}

		public static DataTable DimissionReasonTypes()
		{
		    string sql = @"select a.* from HR_Base_Item a
                            join HR_Base_Itemclass b on a.FItemclassID = b.FItemclassID
                            where FTableID='F98E9A85-B4C6-468D-B201-F21C7C0DB79E'                            
                            order by a.FNumber
                            ";			
			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(sql, out dt);
			return dt;
		}

		public static DataTable GetAllDimissionReasonTypesAndReasons()
		{
            // The left joins keep every reason even when it has no type; the link matches
            // HR_Base_ItemRef.FRefID against the reason ID converted to text. The item-class
            // filter sits in the ON clause, so it does not remove rows.
            string sql = @"select hw.*,hbi.FItemID,hbi.FNumber,hbi.FName from HM_EM_Code_DimmissionReason hw 
		                    left join HR_Base_ItemRef hbif on hbif.FRefID = convert (nvarchar(200),hw.ID)
		                    left join HR_Base_Item hbi on hbi.FItemID = hbif.FItemID
                            left join HR_Base_Itemclass hbic on hbi.FItemclassID = hbic.FItemclassID and hbic.FTableID='F98E9A85-B4C6-468D-B201-F21C7C0DB79E'          
                            order by hbi.FNumber,hw.Code
                            ";			

			DataTable dt;
			DbInfo db = new DbInfo();
			db.RunSelectCommand(sql, out dt);
			return dt;
			

		}


		
		public static void SetNeverUse(Guid id,bool isNeverUse)
		{
			string sql;
			// The two statements differ only in the flag value written, 1 or 0.
			if (isNeverUse)
			{
				sql= "update HM_EM_Code_DimmissionReason set isneveruse = 1 where id = ?";
			}
			else
			{
				sql= "update HM_EM_Code_DimmissionReason set isneveruse = 0 where id = ?";
			}
			DbUpdate db = new DbUpdate();
			db.RunCommand(sql,DbUtils.MakeGuidInParam("id",id));
		}

    }
}
