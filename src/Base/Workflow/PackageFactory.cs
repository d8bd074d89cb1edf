/*
 * Reads workflow package rows from Wf_ProcessPackages: it checks whether a package exists by id or
 * name, lists all packages, and loads one package by id or name. Each call creates a new DbInfo
 * and runs a parameterised query. Lookups wrap only the first matching row and return null when
 * none match. A lazily created single instance is exposed through Instance, and the package named
 * "Global" is loaded once and kept in a static field.
 */
#define TRACE
using System;

using System.Data;

using Kingdee.ERP.HRMS.Data;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// PackageFactory
	/// </summary>
	public class PackageFactory
	{
		private static PackageFactory _instance;

		public static PackageFactory Instance
		{
			get
			{
				if(_instance == null)
				{
                    _instance = new PackageFactory();
				}

				return _instance;
			}
		}

		private PackageFactory()
		{
		}

		#region Property
		/// <summary>
		/// Column template with Id, Name and Description, built on the first read of SchemaTable.
		/// </summary>
		private DataTable __dt;
        /// <summary>
        /// ProcessPackage Schema
        /// </summary>
		public DataTable SchemaTable
		{
			get
			{
				lock(this)
				{
				if (__dt == null)
				{
					__dt = new DataTable();
					__dt.Columns.Add("Id", typeof(object));
					__dt.Columns.Add("Name", typeof(object));
					__dt.Columns.Add("Description", typeof(object));	
				}
				}

				// Clone copies the columns but no rows, so each caller gets its own empty table
				// and cannot alter the template.
				return __dt.Clone();
			}
		}

		#endregion

		#region Exist
		/// <summary>
		/// Exist
		/// </summary>
		public bool Exist(Guid packageId)
		{
			string sql = @"
					SELECT count(*)
						FROM Wf_ProcessPackages 
							WHERE Id = ?
				";

			DbInfo dbInfo = new DbInfo();

			object obj = dbInfo.RunScalarCommand(sql, DbUtils.MakeGuidInParam("Id", packageId));
			// The scalar count is converted by DbUtils.GetInt32Value, and any count above zero
			// means the id exists.
			return DbUtils.GetInt32Value(obj) > 0;
		}

		/// <summary>
		/// Exist
		/// </summary>
		public bool Exist(string packageName)
		{
			string sql = @"
					SELECT count(*)
						FROM Wf_ProcessPackages 
							WHERE Name = ?
				";

			DbInfo dbInfo = new DbInfo();

			// The name is bound as an NVarChar of length 50, the same way GetPackage(string) binds
			// it.
			object obj = dbInfo.RunScalarCommand(sql, DbUtils.MakeNVarCharInParam("Name", packageName, 50));
			return DbUtils.GetInt32Value(obj) > 0;
		}

		#endregion

		#region GetPackageList
		/// <summary>
		/// GetPackageList
		/// </summary>
		public PackageCollection GetPackageList()
		{
			string sql = @"
					SELECT * 
						FROM Wf_ProcessPackages 
				";

            DbInfo dbInfo = new DbInfo();

			DataTable dt;
			
			// SELECT * passes every column of every package to PackageCollection.
			dbInfo.RunSelectCommand(sql, out dt);

			return new PackageCollection(dt);
		}
		#endregion

		#region GetPackage
		/// <summary>
		/// GetPackage
		/// </summary>
		public Package GetPackage(Guid Id)
		{
			string sql = @"
					SELECT * 
						FROM Wf_ProcessPackages 
							WHERE Id = ?
				";

			DbInfo dbInfo = new DbInfo();

			DataTable dt;
			dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeGuidInParam("Id", Id));
			
			if (dt.Rows.Count > 0)
			{
				return new Package(dt.Rows[0]);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Global package
		/// </summary>
		public Package Global
		{
			get
			{
				// If no package is named Global, _global stays null and each later read queries
				// the database again.
				if (_global == null)
				{
                    _global = GetPackage("Global");
				}

				return _global;
			}
		}

		private static Package _global;

		/// <summary>
		/// GetPackage
		/// </summary>
		public Package GetPackage(string packageName)
		{
			string sql = @"
					SELECT * 
						FROM Wf_ProcessPackages 
							WHERE Name = ?
				";

			DbInfo dbInfo = new DbInfo();

			DataTable dt;
			dbInfo.RunSelectCommand(sql, out dt, DbUtils.MakeNVarCharInParam("Name", packageName, 50));
			
			// When several rows share the name, only the first row returned is used.
			if (dt.Rows.Count > 0)
			{
				return new Package(dt.Rows[0]);
			}
			else
			{
				return null;
			}
		}
		#endregion
	}
}
