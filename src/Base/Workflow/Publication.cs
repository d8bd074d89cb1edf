/*
 * Maps a publication status, given either as the enum or as its integer value, to a localized
 * display label fetched from HRResource by default text and resource key.
 */
using System;
using System.Web.UI;
using Kingdee.ERP.HRMS.BaseTreeEntity;
using Kingdee.ERP.HRMS.Base.Workflow.Enactment;
using Kingdee.ERP.HRMS.Common;
namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary> 关于版本的工具类
	/// </summary>
	public abstract class PublicationStatusUtils
	{
		public static string ToString(PublicationStatus status)
		{
			switch(status)
			{
				case PublicationStatus.Released:
					return HRResource.GetResource("已发布", "009004025520");
				case PublicationStatus.UnderRevision:
					return HRResource.GetResource("修订中", "009004025521");
				case PublicationStatus.UnderTest:
					return HRResource.GetResource("测试中", "009004025522");
			}
			throw new Exception("TODO");
		}
		public static string ToString(int status)
		{
			// The cast does not check the integer, so any value other than the three handled
			// statuses falls through to the exception above.
			return ToString((PublicationStatus)status);
		}
	}
}
