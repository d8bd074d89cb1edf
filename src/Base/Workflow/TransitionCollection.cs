/*
 * Provides a typed list of Transition entries stored as rows of a DataTable whose schema comes
 * from TransitionFactory. Typed add, insert, remove and lookup calls pass to the EntryCollection
 * base. The non-generic IList accessors route through the typed indexer.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using Kingdee.ERP.HRMS.Base.BusinessEntity;
using Kingdee.ERP.HRMS.BusinessFacade.FrameSystem.Query;
using Kingdee.ERP.HRMS.BusinessFacade.HumanSystem;
using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Data.Mapping;
using Kingdee.ERP.HRMS.WebUI;
using Kingdee.ERP.HRMS.Workflow.ERPInterface;
using Kingdee.ERP.HRMS.Workflow.Schema;


namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class TransitionCollection : EntryCollection, IList
    {
        public TransitionCollection()
        {
        }
        public TransitionCollection(DataTable data)
            : base(data)
        {
        }

        protected override void InitDataTable()
        {
            this.m_data = TransitionFactory.Instance.SchemaTable;
        }

        public void Add(Transition item)
        {
            this.BaseAdd(item);
        }

        public void AddAt(int pos, Transition item)
        {
            this.BaseInsert(pos, item);
        }

        public bool Contains(Transition value)
        {
            return this.BaseContains(value);
        }

        public void Remove(Transition value)
        {
            this.BaseRemove(value);
        }

        public int IndexOf(Transition value)
        {
            return this.BaseIndexOf(value);
        }

        public new Transition this[int index]
        {
            get
            {
                // Each read builds a new Transition over the row at index, so two reads return
                // different objects.
                return new Transition(this.m_data.Rows[index]);
            }
            set
            {
                if (value == null)
                    throw new System.ArgumentException("value");

                // Writing copies the given Transition's values into the existing row instead of
                // replacing the row; null is rejected.
                value.CopyTo(this.m_data.Rows[index]);
            }
        }

        protected override object GetItem(int index)
        {
            return this[index];
        }

        protected override void SetItem(int index, object value)
        {
            // A value that is not a Transition fails the cast with InvalidCastException before it
            // reaches the typed setter.
            this[index] = (Transition)value;
        }
    }
}
