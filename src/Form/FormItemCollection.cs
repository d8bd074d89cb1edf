/*
 * Holds form items in the order they were added and finds them by position or by type. Items go in
 * only through the internal Add and are never removed here, so code outside the assembly only
 * reads the collection.
 */
using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>Form items in document order.</summary>
    public class FormItemCollection : System.Collections.IEnumerable
    {
        private readonly ArrayList _list = new ArrayList();

        public FormItem this[int index] { get { return (FormItem)_list[index]; } }

        /// <summary>The first item of that type, or null.</summary>
        public FormItem this[FormItemType type]
        {
            get
            {
                foreach (FormItem item in _list)
                {
                    // The whole enum value is compared, so asking for the alias InputText also
                    // finds FormItemType_HtmlInputText items.
                    if (item.FormItemType == type)
                        return item;
                }
                return null;
            }
        }

        public int Count { get { return _list.Count; } }

        internal void Add(FormItem item)
        {
            _list.Add(item);
        }

        public System.Collections.IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }
}
