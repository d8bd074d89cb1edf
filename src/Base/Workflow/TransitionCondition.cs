using System;
using System.Data;
using System.Xml;

using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// TransitionCondition 的摘要说明。
	/// Description for TransitionCondition.
	/// </summary>
	public class TransitionCondition : IEntry
	{
	    public Guid Id;
		public string Name;
		public Guid TransitionId;
		public string ValidateExpress;
		
		Kingdee.ERP.HRMS.Base.Workflow.Transition m_transition;

		#region IEntry 成员

		Guid IEntry.ID
		{
			get
			{
				return Id;
			}
		}

        #endregion

          	/// <summary>
            /// 转换
            /// </summary>
            public Kingdee.ERP.HRMS.Base.Workflow.Transition Transition
            {
                get
                {
                    if (this.m_transition == null)
                    {
                        this.m_transition = Kingdee.ERP.HRMS.Base.Workflow.TransitionFactory.Instance.GetTransition(this.TransitionId);
                    }
                    return this.m_transition;
                }
            }


		/// <summary>
		/// 构造函数。
		/// Constructor.
		/// </summary>
		public TransitionCondition()
		{
		}

          /// <summary>
          /// 构造函数。
          /// 创建转换条件对象。
          /// Constructor.
          /// Create transition object.
          /// </summary>
          public TransitionCondition(DataRow dataRow)
          {
              DbUtils.GetValue(dataRow, "Id", out this.Id);
              DbUtils.GetValue(dataRow, "Name",out this.Name);
              DbUtils.GetValue(dataRow,"TransitionId",out this.TransitionId);
              DbUtils.GetValue(dataRow,"ValidateExpress",out this.ValidateExpress);
          }

		/// <summary>
		/// 验证。
		/// Validate.
		/// </summary>
		/// <param name="activityInst"></param>
		/// <returns></returns>
		public bool Validate(ActivityInstance activityInst)
		{
			return true;
		}

		#region 导出
		/// <summary>
		/// 复制到DataRow。
		/// Copy to DataRow.
		/// </summary>
		/// <param name="dataRow"></param>
		public void CopyTo(DataRow dataRow)
		{
			dataRow["Id"] = Id;
			dataRow["Name"] = Name;
			dataRow["TransitionId"] = TransitionId;
			dataRow["ValidateExpress"] = ValidateExpress;
		}

		/// <summary>
		/// 导出成Xml。
		/// Export to Xml.
		/// </summary>
		/// <param name="xmlDoc"></param>
		/// <returns></returns>
		public XmlElement ExportXml(XmlDocument xmlDoc)
		{
			XmlElement xmlCondition = xmlDoc.CreateElement("Condition");
			xmlCondition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Id", Id));
			xmlCondition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Name", Name));
			xmlCondition.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "ValidateExpress", ValidateExpress));
			return xmlCondition;
		}

		#endregion

		#region 表达式
		/// <summary>
		/// 创建上下文。
		/// </summary>
		private class Context
		{
			ActivityInstance m_activityInst;
            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="activityInst"></param>
			public Context(ActivityInstance activityInst)
			{
				m_activityInst = activityInst;
			}

			public bool Lookup(string name)
			{
				throw new Exception("TODO");
			}

			public bool Assign(string name, bool value)
			{
				throw new Exception("TODO");
			}
		}

		/// <summary>
		/// 布尔表达式类。
		/// </summary>
		private abstract class BooleanExp
		{
            /// <summary>
            /// 求值
            /// </summary>
            public abstract bool Evaluate(Context context);
            /// <summary>
            /// 替换
            /// </summary>
            /// <param name="name"></param>
            /// <param name="exp"></param>
            /// <returns></returns>
            public abstract BooleanExp Replace(string name, BooleanExp exp);
            /// <summary>
            /// 复制
            /// </summary>
            /// <returns></returns>
            public abstract BooleanExp Copy();

			public static BooleanExp Parse(string express)
			{
				throw new Exception("TODO");
			}
		}

		/// <summary>
		/// 变量表达式。
		/// </summary>
		private class VariableExp : BooleanExp
		{
			string m_name;
            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="name"></param>
			public VariableExp(string name)
			{
				m_name = name;
			}

            /// <summary>
            /// Evaluate
            /// </summary>
            /// <param name="context"></param>
            /// <returns></returns>
			public override bool Evaluate(Context context)
			{
				return context.Lookup(m_name);
			}

            /// <summary>
            /// Replace
            /// </summary>
            /// <param name="name"></param>
            /// <param name="exp"></param>
            /// <returns></returns>
			public override BooleanExp Replace(string name, BooleanExp exp)
			{
				if (name == m_name)
				{
					return exp.Copy();
				}
				else
				{
					return new VariableExp(m_name);
				}
			}

            /// <summary>
            /// Copy
            /// </summary>
            /// <returns></returns>
			public override BooleanExp Copy()
			{
				return new VariableExp(m_name);
			}
		}

		/// <summary>
		/// And表达式。
		/// </summary>
		private class AndExp : BooleanExp
		{
			BooleanExp m_operand1;
			BooleanExp m_operand2;

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="operand1"></param>
            /// <param name="operand2"></param>
			public AndExp(BooleanExp operand1, BooleanExp operand2)
			{
				m_operand1 = operand1;
				m_operand2 = operand2;
			}

            /// <summary>
            /// Evaluate
            /// </summary>
            /// <param name="context"></param>
            /// <returns></returns>
			public override bool Evaluate(Context context)
			{
				return m_operand1.Evaluate(context) && m_operand2.Evaluate(context);
			}

            /// <summary>
            /// Replace
            /// </summary>
            /// <param name="name"></param>
            /// <param name="exp"></param>
            /// <returns></returns>
			public override BooleanExp Replace(string name, BooleanExp exp)
			{
				return new AndExp(m_operand1.Replace(name, exp), m_operand2.Replace(name, exp));
			}

            /// <summary>
            /// Copy
            /// </summary>
            /// <returns></returns>
			public override BooleanExp Copy()
			{
				return new AndExp(m_operand1.Copy(), m_operand2.Copy());
			}
		}

		/// <summary>
		/// Or表达式。
		/// </summary>
		private class OrExp : BooleanExp
		{
			BooleanExp m_operand1;
			BooleanExp m_operand2;

            /// <summary>
            /// 构造函数。
            /// </summary>
            /// <param name="operand1"></param>
            /// <param name="operand2"></param>
			public OrExp(BooleanExp operand1, BooleanExp operand2)
			{
				m_operand1 = operand1;
				m_operand2 = operand2;
			}

            /// <summary>
            /// Evaluate
            /// </summary>
            /// <param name="context"></param>
            /// <returns></returns>
			public override bool Evaluate(Context context)
			{
				return m_operand1.Evaluate(context) || m_operand2.Evaluate(context);
			}

            /// <summary>
            /// Replace
            /// </summary>
            /// <param name="name"></param>
            /// <param name="exp"></param>
            /// <returns></returns>
			public override BooleanExp Replace(string name, BooleanExp exp)
			{
				return new OrExp(m_operand1.Replace(name, exp), m_operand2.Replace(name, exp));
			}

            /// <summary>
            /// Copy
            /// </summary>
            /// <returns></returns>
			public override BooleanExp Copy()
			{
				return new OrExp(m_operand1.Copy(), m_operand2.Copy());
			}
		}

		#endregion
	}
}
