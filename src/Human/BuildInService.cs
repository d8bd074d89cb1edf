/*
 * Holds identifiers of built-in services as GUID strings. There is one constant per recruitment,
 * planning, training, salary-upload or attendance-upload service named in the comments.
 */
namespace Kingdee.ERP.HRMS.Human
{
	public class BuildInService
	{
		/// <summary>
		/// 外聘任务
		/// </summary>
		public const  string  RequireApplicantion="2260C7D0-9A6B-4905-A277-31DCAC29E4E1";
		/// <summary>
		/// As const strings these values are compiled into every caller, and they are written in
		/// uppercase hex, which matters to any text comparison.
		/// </summary>
		public const  string  RecruitPlan="063CC463-F5B4-4865-ADD7-963206A57EE8";
		public const  string  HRPlan="B8EB5BF4-6EA4-4D4C-885D-A0291BDDBB48";
		public const  string  TrainPlan="CC23E83E-4E41-42B1-82BA-4C113949D92E";
		public const  string  TrainActivity="1C879F98-047A-4F52-9169-A2735DDE5EE6";
		public const  string  TrainApplication="060A37FE-E993-49AB-A382-DFCAFF8EAD86";
		public const  string  TrainSummary="847AE1BB-F261-4C74-B2DB-766812011B2C";
		
		//上传薪资申请单
		public const string WAGEAPPLY="BE2C4910-6C78-4094-9C2A-4EC4B502E755";
		//上传调薪单
		public const string ADJUSTMENTAPPLY="289F8476-BE8A-4EB3-8D84-6C1EE86E2516";
		//上传请假调整文件
		public const string ATSHOLIDAY="51B0029C-391B-43C1-BAB9-141BA9EA9DB9";
		//上传launch文件
		public const string ATSTRIP="29C816CC-658A-4E89-B19D-2B212FA7280D";
		//上传加班数据
		public const string ATSOVERTIME = "EFBC1D1D-8B93-494F-8D29-354D885996BC";
		//上传修订考勤数据
		public const string ATSEDITATTEND = "D460DDC9-7C88-4B2E-B6B3-3FDD969CD13F";		
		

		public BuildInService()
		{
		}
	}
}
