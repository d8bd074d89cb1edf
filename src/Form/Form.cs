using System;
using System.Data;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>
    /// A workflow form (a row of Frm_Forms): a stored tree of form items that a process (Wf_Processes.FormId)
    /// or an activity shows at each step. FormFactory.GetForm loads it.
    /// </summary>
    public class Form
    {
        private readonly FormItemCollection _items = new FormItemCollection();
        private readonly FormItemCollection _allItems = new FormItemCollection();

        /// <summary>The form's rows of Frm_FormItems.</summary>
        public DataTable AllItemsDataTable { get; internal set; }

        /// <summary>The top items of the tree (head and body of a page).</summary>
        public FormItemCollection Items { get { return _items; } }
        public Guid Id { get; internal set; }

        /// <summary>Every item of the tree, in document order.</summary>
        public FormItemCollection AllItems { get { return _allItems; } }
    }
}
