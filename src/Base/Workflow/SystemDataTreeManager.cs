/*
 * Holds the single registry of selection-tree types, keyed by their `Index`. The first read of
 * `Instance` creates the manager under a lock and registers a fixed list of tree types. The
 * indexer finds a registered prototype by `Index` and returns its `NewInstance`, so each caller
 * gets its own object rather than sharing per-field state such as `PermissionID` or
 * `functionBody`. `Register` rejects a second type with an `Index` already in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kingdee.ERP.HRMS.Common;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
	/// <summary>
	/// SystemDataTreeManager 的摘要说明。
	/// </summary>
	public class SystemDataTreeManager
	{
        private static SystemDataTreeManager instance;
        /// <summary>
        /// The lock is taken on every read of `Instance`, not only on first creation.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Holds one prototype per registered type, in registration order; it is scanned linearly
        /// by the indexer and by `Register`.
        /// </summary>
        private ArrayList systemTreeMapping = new ArrayList();
        private SystemDataTreeManager()
        {
        }

        public static SystemDataTreeManager Instance
        {
            get
            {
                // Creation and every registration happen inside the lock, so another thread
                // reading `Instance` waits until the list is complete.
                lock (syncRoot)
                {
                if (instance == null)
                {
                    instance = new SystemDataTreeManager();
                    // A duplicate `Index` in this list makes `Register` throw `ArgumentException`
                    // during the first access to `Instance`.
                    instance.Register(new SystemNullTree());
                    instance.Register(new SystemPositionTree());
                    instance.Register(new SystemDepartmentTree());
                    instance.Register(new SystemEmployeeTree());
                    instance.Register(new SystemJobTree());					
                    instance.Register(new SystemSpecialityTree());
                    instance.Register(new VacationTypeList());
                    instance.Register(new RedployTypeList());
                    instance.Register(new DimissionTypeList());
                    instance.Register(new FireTypeList());
                    instance.Register(new RetireTypeList());
                    instance.Register(new DimissionReasonTree());
                    instance.Register(new InToUnReasonTree());
                    instance.Register(new InToUnTypeTree());
                    instance.Register(new InToUnEmpType());
                    instance.Register(new UnToInTypeTree());
                    instance.Register(new UnToInEmpType());
					instance.Register(new UnToInEmployee());
					instance.Register(new TransferOutType());
                    instance.Register(new ReEngageEmployee());
                    instance.Register(new ReEngageEmpType());
                    instance.Register(new ReEngageTypeTree());
                    instance.Register(new SystemYesOrNoList());
                    instance.Register(new TransferUnitType());
                    instance.Register(new TransferInType());
                    instance.Register(new SystemPositionPropertyTree());
                    instance.Register(new DepartmentFullNameTree());
                    instance.Register(new JobLevelChangeTypeTree());
                }
                return instance;
                }
            }
        }
        /// <summary>
        /// Returns a fresh instance from the first prototype whose `Index` matches, or null when
        /// none matches.
        /// </summary>
        public ISystemDataTree this[int index]
        {
            get
            {
                foreach(ISystemDataTree dataRef in systemTreeMapping)
                {
                    if(dataRef.Index == index)
                    {
                        return dataRef.NewInstance;                        
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the internal list itself, so changes made through it affect the registry and
        /// skip the duplicate check in `Register`.
        /// </summary>
        public ArrayList List()
        {
            return systemTreeMapping;
        }
        
        public void Register(ISystemDataTree dataRef)
        {
            // Duplicate check by `Index` only; two different types sharing an index are rejected.
            foreach(ISystemDataTree dataRef1 in systemTreeMapping)
            {
                if(dataRef1.Index == dataRef.Index)
                {
                    throw new ArgumentException(HRResource.GetResource("系统信息选择的索引不能重复！", "009004025572"));
                }
            }
            systemTreeMapping.Add(dataRef);
        }
	}
}
