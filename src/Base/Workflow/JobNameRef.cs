/*
 * Fills a workflow form field with the job of the root user's primary position and caches that Job
 * after the first successful lookup. GetRefData supplies the object and GetRefDataName its name.
 * PutData writes the job ID into the hidden input and the name into the visible one.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Kingdee.ERP.HRMS.Form;
using Kingdee.ERP.HRMS.BusinessFacade.UserSystem;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	
public class JobNameRef : DefaultDataRef
{
	private static readonly int INDEX = 2;
                
	private Job job;

	public JobNameRef()
	{
	}

	public override string Name
	{
		get
		{
			return "员工的职务";
		}
	}

	public override string Name_CHT
	{
		get
		{
			return "員工的職務";
		}
	}

	public override string Name_EN
	{
		get
		{
			return "Emp. profession";
		}
	}

	public override ISystemDataRef NewInstance
	{
		get
		{
			return new JobNameRef();
		}
	}

	public override object GetRefData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
	{
		// Once a job is cached, later calls return it whatever item and data are passed. A null
		// root leaves the cache empty, so the lookup is retried on the next call.
		if (this.job == null)
		{
			object rootObject = this.GetRefRootObject(item,data);
			if (rootObject != null)
			{
				this.job = ((Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User) rootObject).Owner.PrimaryPosition.Job;
			}
			else
			{
				this.job = null;
			}
		}

		return this.job;
	}

	public override string GetRefDataName(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data)
	{
		if (this.GetRefData(item,data) != null)
		{
			return (( Job)this.GetRefData(item,data)).Name;
		}
		else
		{
			return null;
		}
	}

	public override int Index
	{
		get
		{
			return JobNameRef.INDEX;
		}
	}

	protected override void PutData(Kingdee.ERP.HRMS.Form.FormItem item, ProcessFormData data,System.Web.UI.Control htmlControl, System.Web.UI.HtmlControls.HtmlInputHidden hidden)
	{
		Job val = (Job) this.GetRefData(item,data);
		if (val != null)
		{
			hidden.Value = val.ID.ToString();
			((System.Web.UI.HtmlControls.HtmlInputControl) htmlControl).Value = val.Name;
		}
		else
		{
			// With no job, the hidden value becomes the empty Guid string and the visible box is
			// cleared.
			hidden.Value = System.Guid.Empty.ToString();
			((System.Web.UI.HtmlControls.HtmlInputControl) htmlControl).Value = "";
		}
	}
}
}
