/*
 * Supplies interview-related values to workflow form items, plus a separate employee pay value.
 * For the interview reference, GetRefRootObject resolves an interview ID from the process form
 * data, the session's refreshed bill or the interviewid request parameter. PutData loads that
 * interview and its applicant, picks one value by the item's SystemTableField and writes it into
 * the HTML control. For name, department and position it also writes the matching ID into the
 * bound hidden control. ProcessControl sets a per-item hidden flag before the base processing and
 * afterwards tags the hidden control with attributes. EmployeeSalaryRef reads the owner's pay from
 * the referenced user once per instance and caches it.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Data;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.BusinessFacade.RCSystem;
using Kingdee.ERP.HRMS.Form;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// interviewerInfoDataRef 面试人信息
    /// </summary>
    public class InterviewerInfoDataRef : DefaultDataRef
    {
        //是否需要隐藏
        private bool _isNeedHidden = false;

        /// <summary>
        /// 显示名称
        /// </summary>
        public override string Name
        {
            // All three display names of the interview reference are empty strings.
            get { return ""; }
        }

        /// <summary>
        /// 台湾显示名称
        /// </summary>
        public override string Name_CHT
        {
            get { return ""; }
        }

        /// <summary>
        /// 美语显示名称
        /// </summary>
        public override string Name_EN
        {
            get { return ""; }
        }

        /// <summary>
        /// 克隆对象。
        /// </summary>
        public override ISystemDataRef NewInstance
        {
            get
            {
                return new InterviewerInfoDataRef();
            }
        }

        /// <summary>
        /// 获取引用的数据。
        /// </summary>
        /// <param name="item">当前表单项目。</param>
        /// <param name="data">表单对应的流程表单数据。</param>
        /// <returns>引用的数据。</returns>
        public override object GetRefData(FormItem item, ProcessFormData data)
        {
           // Returns the boxed interview Guid, or null when no ID could be resolved.
           return  this.GetRefRootObject(item, data);
        }

        /// <summary>
        /// 获取引用的数据。
        /// </summary>
        /// <param name="item">当前表单项目。</param>
        /// <param name="data">表单对应的流程表单数据。</param>
        /// <returns>引用的数据。</returns>
        public override string GetRefDataName(FormItem item, ProcessFormData data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 是否需要隐藏。
        /// </summary>
        protected override bool IsNeedHidden
        {
            // Holds the value ProcessControl set for the item it last processed. It is reset to
            // false at the start of every ProcessControl call, so it never carries over to the
            // next item.
            get { return this._isNeedHidden; }
        }

        /// <summary>
        /// 获取排序优先级。该值越高越靠后。
        /// </summary>
        public override int Index
        {
            get
            {
                // Priority 100 sorts this reference after lower values such as the 11 used by
                // EmployeeSalaryRef.
                return 100;
            }
        }

        /// <summary>
        /// 获取引用对应的系统对象。
        /// </summary>
        /// <param name="item">当前表单项目。</param>
        /// <param name="data">表单对应的流程表单数据。</param>
        /// <returns>系统对象。系统不支持该引用类型则返回null。</returns>
        protected override object GetRefRootObject(FormItem item, ProcessFormData data)
        {
            // Guid.Empty marks "not found" throughout; it is turned into null at the end, so
            // callers get either a Guid or null.
            Guid id = Guid.Empty;
            // Items whose value source is not a system reference skip every lookup and get null.
            if (item.ValueSource.IsSystemRef())
            {
                if (item.SystemRefObject == Guid.Empty)
                {
                    //如果数据来源是系统对象且SystemRefObject为空 则取请求中的面试ID
                    if (HttpContext.Current.Request["interviewid"] != null)
                    {
                        // The request value must be GUID text, because the Guid constructor throws
                        // on any other format.
                        id = new Guid(HttpContext.Current.Request["interviewid"]);
                    }
                }
                else
                {
                    //如果数据来源是系统对象且SystemRefObject不为空 则取对应表单对象的id
                    if (data != null)
                    {
                        // Looks up the key-data descriptor of the referenced form object and asks
                        // the process form data for its ID. An empty result leaves id empty, so
                        // the fallback below runs.
                        ProcessFormKeyData formInfo = ProcessFormKeyData.GetInstance(item.SystemRefObject);
                        if (formInfo != null)
                        {
                            Guid refOrgId = data.GetID(formInfo);
                            if (refOrgId != Guid.Empty)
                            {
                                id = refOrgId;
                            }
                        }
                    }
                    //如果不能成功获取则尝试以下方法
                    if (id == Guid.Empty)
                    {
                        // The session entry is cast to ProcessFormData. When that entry exists it
                        // takes precedence, and the request parameter is not consulted even if the
                        // session yields an empty ID.
                        if (HttpContext.Current.Session["workflow.refreshbill.value"] != null)
                        {
                            ProcessFormKeyData formInfo = ProcessFormKeyData.GetInstance(item.SystemRefObject);
                            Guid refOrgId = ((ProcessFormData)(HttpContext.Current.Session["workflow.refreshbill.value"])).GetID(formInfo);
                            if (refOrgId != Guid.Empty)
                            {
                                id = refOrgId;
                            }
                        }
                        else if (HttpContext.Current.Request["interviewid"] != null)
                        {
                            id = new Guid(HttpContext.Current.Request["interviewid"]);
                        }

                    }

                }
            }
            if (id == Guid.Empty)
            {
                return null;
            }
            else
            {
                return id;
            }

        }


        /// <summary>
        /// 把数据填充到Html控件。
        /// </summary>
        /// <param name="item">当前表单项目。</param>
        /// <param name="data">表单对应的流程表单数据。</param>
        /// <param name="htmlControl">要填充的Html控件。</param>
        /// <param name="hidden">和htmlControl绑定到一起的Hidden控件。</param>
        protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
        {
            Guid interviewId = (Guid)this.GetRefRootObject(item, data);
            string tileName = null;
            // currId starts at a fixed sentinel GUID. Only the name, department and position cases
            // replace it, and the hidden field is written only when currId no longer equals that
            // sentinel.
            Guid currId = new Guid("03BB087A-672A-454D-9568-8699D83F8B5A");
            InterView interview = new InterView(interviewId);

            // Matching is case-insensitive because the configured field is lowercased. An
            // unmatched field leaves tileName null, so the visible control is not touched.
            switch (item.SystemTableField.ToLower())
            {
                case "interviewee.name":
                    tileName =  interview.ApplicantName;
                    currId = interview.ID;
                    break;
                case "interviewee.department":
                    // The department is reached through the interview's position and that
                    // position's organizational unit, whose ID is then stored in the hidden field.
                    OrganizationalUnit dept = new Position(interview.PositionID).OrganizationalUnit;
                    tileName = dept.Name;
                    currId = dept.ID;
                    break;
                case "interviewee.position":
                    tileName =  interview.PositionName;
                    currId = interview.PositionID;
                    break;
                case "interviewee.birthday":
                    // Each applicant-info case reads only the first row of the returned table. It
                    // leaves the text unset when the column is DBNull.
                    DataTable applicantInfo = Applicant.GetApplicantAllInfo(interview.ApplicantID);
                    if (applicantInfo.Rows[0]["birthday"] != DBNull.Value)
                    {
                        // Parses the stored value's text and keeps only the date part. For
                        // example, 7 May 1990 with a time of day becomes 1990-05-07.
                        tileName = DateTime.Parse(applicantInfo.Rows[0]["birthday"].ToString()).ToString("yyyy-MM-dd");
                    }
                    break;
                case "interviewee.sex":
                    DataTable applicantInfo1 = Applicant.GetApplicantAllInfo(interview.ApplicantID);
                    if (applicantInfo1.Rows[0]["sex"] != DBNull.Value)
                    {
                        tileName = applicantInfo1.Rows[0]["sex"].ToString();
                    }
                    break;
                case "interviewee.college":
                    DataTable applicantInfo2 = Applicant.GetApplicantAllInfo(interview.ApplicantID);
                    if (applicantInfo2.Rows[0]["GraduateSchool"] != DBNull.Value)
                    {
                        tileName = applicantInfo2.Rows[0]["GraduateSchool"].ToString();
                    }
                    break;
                case "interviewee.education":
                    DataTable applicantInfo3 = Applicant.GetApplicantAllInfo(interview.ApplicantID);
                    if (applicantInfo3.Rows[0]["MainDiploma"] != DBNull.Value)
                    {
                        tileName = applicantInfo3.Rows[0]["MainDiploma"].ToString();
                    }
                    break;
                case "interviewee.specialty":
                    DataTable applicantInfo4 = Applicant.GetApplicantAllInfo(interview.ApplicantID);
                    if (applicantInfo4.Rows[0]["Speciality"] != DBNull.Value)
                    {
                        tileName = applicantInfo4.Rows[0]["Speciality"].ToString();
                    }
                    break;
                case "interviewee.licence":
                    // The ID card number comes from the Applicant object rather than from the
                    // all-info table.
                    Applicant appplicant  = Applicant.GetApplicant(interview.ApplicantID);
                    tileName = appplicant.IDCard;
                    break;
                case "interviewee.schoolrecord":
                    // School and work records are flattened into multi-line text by the helpers
                    // below.
                    DataTable applicantInfo5 = Applicant.GetApplicantEduCourse(interview.ApplicantID);
                    tileName = GetEduCourseInfo(applicantInfo5);
                    break;
                case "interviewee.workrecord":
                    DataTable applicantInfo6 = Applicant.GetApplicantWorkCourse(interview.ApplicantID);
                    tileName = GetWorkCourseInfo(applicantInfo6);
                    break;
            }
            if (tileName != null)
            {
                // Text areas need their own cast because HtmlTextArea does not derive from
                // HtmlInputControl.
                if (htmlControl is HtmlTextArea)
                {
                    ((HtmlTextArea)htmlControl).Value = tileName;
                }
                else
                {
                    ((HtmlInputControl)htmlControl).Value = tileName;
                }
               
            }
            // A null hidden control is skipped even when an ID was found.
            if (currId != new Guid("03BB087A-672A-454D-9568-8699D83F8B5A") && hidden != null)
            {
                hidden.Value = currId.ToString();
            }
        }

        /// <summary>
        /// Builds one line per work record in the form "start end company position", joined by
        /// CRLF. An empty or DBNull end date, or the literal 至今, is shown as the resource text
        /// looked up for 至今 followed by six spaces. A blank company or position becomes a single
        /// space. For example, begin 2010-03-01, no end, company "A\r\nB" and a blank position give
        /// the start date, that resource text, "AB" and a space.
        /// </summary>
        private string GetWorkCourseInfo(DataTable dt)
        {
            string nullstr = " ";
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            string currstr = Kingdee.ERP.HRMS.Common.HRResource.GetResource("至今", "009004027059") + "      ";
            foreach (DataRow row in dt.Rows)
            {

                // The separator is added before every row except the first, so the result never
                // ends with a line break.
                if (strBuilder.Length > 0)
                {
                    strBuilder.Append("\r\n");
                }
                string start,end,company,position;
                start = Convert.ToDateTime(row["BeginDate"]).ToString("yyyy-MM-dd");
                if (row["EndDate"] != DBNull.Value && row["EndDate"].ToString().Trim().Length > 0
                    && row["EndDate"].ToString().Trim() != "至今")
                {
                    end = Convert.ToDateTime(row["EndDate"]).ToString("yyyy-MM-dd");
                }
                else
                {
                    end = currstr;
                }
                // Company and position are trimmed and stripped of CR and LF so that each record
                // stays on one line.
                company = row["CompanyName"] == DBNull.Value || row["CompanyName"].ToString().Trim().Length == 0 ? nullstr : (row["CompanyName"].ToString().Trim()).Replace("\r", "").Replace("\n", "");
                position = row["Position"] == DBNull.Value || row["Position"].ToString().Trim().Length == 0 ? nullstr : (row["Position"].ToString().Trim()).Replace("\r", "").Replace("\n", "");
                strBuilder.AppendFormat("{0} {1} {2} {3}", start, end, company, position);
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Builds "start end school speciality diploma" for each education row, using the same
        /// end-date and blank-field rules as GetWorkCourseInfo. Unlike that method, the values are
        /// not trimmed; only CR and LF are removed.
        /// </summary>
        private string GetEduCourseInfo(DataTable dt)
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            string start="",end="",school="",speciality="",diploma="";
            string nullstr = " ";
            string currstr = Kingdee.ERP.HRMS.Common.HRResource.GetResource("至今", "009004027059") + "      ";
            foreach (DataRow row in dt.Rows)
            {
                start = Convert.ToDateTime(row["BeginDate"]).ToString("yyyy-MM-dd");
                if (row["EndDate"] == DBNull.Value || row["EndDate"].ToString().Trim().Length == 0 || row["EndDate"].ToString().Trim() == "至今")
                {
                    end = currstr;
                }
                else
                {
                    end = Convert.ToDateTime(row["EndDate"]).ToString("yyyy-MM-dd");
                }
                school = row["GraduateSchool"] == DBNull.Value || row["GraduateSchool"].ToString().Trim().Length == 0
                          ? nullstr : row["GraduateSchool"].ToString().Replace("\n","").Replace("\r","");

                speciality = row["Speciality"] == DBNull.Value || row["Speciality"].ToString().Trim().Length == 0
                          ? nullstr : row["Speciality"].ToString().Replace("\n", "").Replace("\r", "");
                diploma = row["Diploma"] == DBNull.Value || row["Diploma"].ToString().Trim().Length == 0
                          ? nullstr : row["Diploma"].ToString().Replace("\n", "").Replace("\r", "");
                // Every row ends with CRLF here, unlike the work-record helper, which separates
                // rows instead.
                strBuilder.AppendFormat("{0} {1} {2} {3} {4}\r\n", start, end, school, speciality, diploma);
            }
            if (strBuilder.Length > 0)
            {
                // Removes the final CRLF when anything was written; an empty table returns an
                // empty string.
                strBuilder.Remove(strBuilder.Length - 2, 2);
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// 处理控件。
        /// </summary>
        /// <param name="control">被处理的控件。</param>
        /// <param name="item">当前表单项目。</param>
        /// <param name="data">表单对应的流程表单数据。</param>
        /// <param name="readOnly">是否只读。</param>
        public override void ProcessControl(Control control, FormItem item, ProcessFormData data, bool readOnly)
        {
             // The flag is reset and then set before base.ProcessControl, so any read of
             // IsNeedHidden during that call sees this item's value. Only name, department and
             // position from a system reference set it.
             this._isNeedHidden = false;
             if (item.ValueSource.IsSystemRef())
             {
                 switch (item.SystemTableField.ToLower())
                 {
                     case "interviewee.department":
                     case "interviewee.position":
                     case "interviewee.name":
                         this._isNeedHidden = true;
                         break;

                     default:
                         break;       
                 }
             }
           
            base.ProcessControl(control, item, data, readOnly);

            // After the base processing, the hidden partner is looked up among the control's
            // siblings by the ID suffix _hd_id and tagged. Position gets item_type "position".
            // Name, only when the item is key data, gets IsKeyData "true" and item_type
            // "employee". Department gets no attributes.
            if (item.ValueSource.IsSystemRef() && this._isNeedHidden)
            {
                switch (item.SystemTableField.ToLower())
                {
                    case "interviewee.position":
                        HtmlInputHidden positionHiddenControl = this.GetControlById(control.Parent, control.ID + "_hd_id") as HtmlInputHidden;
                        if (positionHiddenControl != null)
                        {
                            positionHiddenControl.Attributes.Add("item_type", "position");
                        }
                        break;

                    case "interviewee.name":
                        if (item.IsKeyData)
                        {
                            HtmlInputHidden nameHiddenControl = this.GetControlById(control.Parent, control.ID + "_hd_id") as HtmlInputHidden;
                            if (nameHiddenControl != null)
                            {
                                nameHiddenControl.Attributes.Add("IsKeyData", "true");
                                nameHiddenControl.Attributes.Add("item_type", "employee");
                            }
                        }
                        break;

                    default:
                        break;       
               }
            }
        }

        /// <summary>
        /// 处理控件：从控件集合中获取指定ID的控件。
        /// </summary>
        /// <param name="control"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private Control GetControlById(Control control, string id)
        {
            // Searches only the direct children of the given control, not deeper levels. Returns
            // the first match, or null when none has that ID.
            foreach (Control c in control.Controls)
            {
                if (c.ID == id)
                {
                   return c;
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Form reference that yields the Pay of the Owner of the User returned by GetRefRootObject,
    /// shown as text.
    /// </summary>
    public  class EmployeeSalaryRef :DefaultDataRef
    {
       private static readonly int INDEX = 11;
       /// <summary>
       /// double.MinValue marks "not loaded yet". Once a pay is read it stays cached in this
       /// instance, and NewInstance gives each copy its own cache.
       /// </summary>
       private double salary = double.MinValue;

       #region ISystemDataRef 成员

       /// <summary>
       /// 显示名称
       /// </summary>
       public override string Name
       {
           get { return "员工的薪资"; }
       }

       /// <summary>
       /// 台湾显示名称
       /// </summary>
       public override string Name_CHT
       {
           get { return "員工的薪資"; }
       }

       /// <summary>
       /// 美语显示名称
       /// </summary>
       public override string Name_EN
       {
           get { return "Emp. wage"; }
       }

       /// <summary>
       /// 是否需要隐藏。
       /// </summary>
       protected override bool IsNeedHidden
       {
           get { return false; }
       }

       /// <summary>
       /// 克隆对象。
       /// </summary>
       public override ISystemDataRef NewInstance
       {
           get
           {
               return new EmployeeSalaryRef();
           }
       }

       /// <summary>
       /// 获取引用的数据。
       /// </summary>
       /// <param name="item">当前表单项目。</param>
       /// <param name="data">表单对应的流程表单数据。</param>
       /// <returns>引用的数据。</returns>
       public override object GetRefData(FormItem item, ProcessFormData data)
       {
           try
           {
               // The pay is read only while the cache still holds the sentinel and a root object
               // exists; GetRefRootObject is called a second time for the cast. Any exception is
               // caught and the current cached value, possibly the sentinel, is returned.
               if (salary == double.MinValue && this.GetRefRootObject(item, data) != null)
               {

                   salary = ((Kingdee.ERP.HRMS.BusinessFacade.UserSystem.User)GetRefRootObject(item, data)).Owner.Pay;
               }
               return salary;
           }
           catch
           {
               return salary;
           }
       }


       /// <summary>
       /// 获取引用的数据。
       /// </summary>
       /// <param name="item">当前表单项目。</param>
       /// <param name="data">表单对应的流程表单数据。</param>
       /// <returns>引用的数据。</returns>
       public override string GetRefDataName(FormItem item, ProcessFormData data)
       {
           // The sentinel becomes an empty string. Any loaded pay uses double.ToString, so 5000
           // gives "5000".
           double dataRef = (double)this.GetRefData(item, data);
           if (dataRef == double.MinValue)
           {
               return string.Empty;
           }
           else
           {
               return  dataRef.ToString();
           }
       }

       /// <summary>
       /// 获取排序优先级。该值越高越靠后。
       /// </summary>
       public override int Index
       {
           get
           {
               // Priority 11 places this reference before the interview reference's 100.
               return INDEX;
           }
       }

       /// <summary>
       /// Writes the display text from GetRefDataName into the control as an HtmlInputControl.
       /// </summary>
       protected override void PutData(FormItem item, ProcessFormData data, Control htmlControl, HtmlInputHidden hidden)
       {
           ((HtmlInputControl)htmlControl).Value = this.GetRefDataName(item, data);
       }

       #endregion
    }
}
