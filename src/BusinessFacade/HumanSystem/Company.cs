using System;

namespace Kingdee.ERP.HRMS.BusinessFacade.HumanSystem
{
	/// <summary>A company: a unit marked IsCompany.</summary>
	public class Company
	{
		public Guid ID { get; set; }

		/// <summary>The company a unit belongs to: the unit itself or the nearest unit above it marked IsCompany; null when none is.</summary>
		internal static Company GetCompany(OrganizationalUnit orgUnit)
		{
			for (OrganizationalUnit unit = orgUnit; unit != null; unit = unit.HigherUp)
			{
				if (unit.IsCompany)
				{
					Company company = new Company();
					company.ID = unit.ID;
					return company;
				}
			}
			return null;
		}
	}
}
