/*
 * Lets workflow constraints be checked by method name: Check picks a public method on the runtime
 * type whose parameters match the runtime types of the arguments, invokes it and returns its bool
 * result. Failures from the lookup or the invocation all surface as WorkflowException. Subclasses
 * can report a failed rule through ReturnOrException, which throws or returns a fallback depending
 * on isAllowedThrowException. That flag is false unless set through the constructor or the
 * property.
 */
using System;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
    /// <summary>
    /// 流程走向约束
    /// </summary>
    public abstract class WorkflowConstraint
    {
        protected bool isAllowedThrowException = false;

        public WorkflowConstraint()
        { }

        public WorkflowConstraint(bool isAllowedThrowException)
        {
            this.isAllowedThrowException = isAllowedThrowException;
        }

        /// <summary>
        /// 通过传入参数获得方法参数定义数组
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private System.Type[] GetMethodArgsType(object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return new System.Type[0];
            }
            System.Type[] types = new System.Type[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                // Each argument must be non-null, since its exact runtime type is read here.
                System.Type type = args[i].GetType();
                types[i] = type;
            }
            return types;
        }

        /// <summary>
        /// 当抛异常时是否放行
        /// </summary>
        /// <param name="exceptionMessage"></param>
        /// <param name="returnValue"></param>
        /// <returns></returns>
        protected bool ReturnOrException(string exceptionMessage, bool returnValue)
        {
            // For example, ReturnOrException("too late", false) returns false when the flag is
            // off, and throws a WorkflowException carrying "too late" when it is on.
            if (isAllowedThrowException)
            {
                throw new WorkflowException(exceptionMessage);
            }
            else
            {
                return returnValue;
            }
        }

        /// <summary>
        /// 是否允许抛异常
        /// </summary>
        public bool IsAllowedThrowException
        {
            get
            {
                return isAllowedThrowException;
            }
            set
            {
                isAllowedThrowException = value;
            }
        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="methodName"></param>
        public virtual bool Check(string methodName, params object[] args)
        {
            // GetType() returns the subclass's type, so methods declared in derived constraints
            // are found.
            System.Reflection.MethodInfo mehtod = GetType().GetMethod(methodName, GetMethodArgsType(args));

            if (mehtod == null)
            {
                throw new WorkflowException("Method \"" + methodName + "\" not found");
            }

            if (mehtod != null && mehtod.IsPublic == false)
            {
                throw new WorkflowException("Method \"" + methodName + "\" should be public");
            }

            //执行
            try
            {
                if (args == null || args.Length == 0)
                {
                    // A method that returns something other than bool fails this cast, and the
                    // catch-all below turns that into the generic WorkflowException.
                    return (bool)mehtod.Invoke(this, null);
                }
                else
                {
                    return (bool)mehtod.Invoke(this, args);
                }
            }
            catch (WorkflowException ex)
            {
                throw ex;
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Reflection wraps whatever the invoked method throws. A WorkflowException inside,
                // such as one from ReturnOrException, is rethrown so its own message reaches the
                // caller, while any other inner exception is replaced by the generic one.
                if (ex.InnerException is WorkflowException)
                {
                    throw ex.InnerException;
                }
                throw new WorkflowException("Method \"" + methodName + "\" was stoped by execption");
            }
            catch
            {
                throw new WorkflowException("Method \"" + methodName + "\" was stoped by execption");
            }

        }

    }

    #region 流程约束


    /// <summary>
    /// 流程方向约束
    /// </summary>
    public class ProcessConstraint : WorkflowConstraint
    {
        public ProcessConstraint()
        {

        }
    }

    #endregion


}
