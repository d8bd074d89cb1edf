using System;
using System.Collections;

namespace Kingdee.ERP.HRMS.Form
{
    /// <summary>The HTML attributes of a form item in their stored order; names match ignoring case, as in HTML.</summary>
    public class FormItemAttributeCollection : System.Collections.IEnumerable
    {
        private readonly ArrayList _list = new ArrayList();

        /// <summary>The attribute of that name, or null.</summary>
        public FormItemAttribute this[string name]
        {
            get
            {
                foreach (FormItemAttribute attribute in _list)
                {
                    if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
                        return attribute;
                }
                return null;
            }
        }

        internal void Add(FormItemAttribute attribute)
        {
            _list.Add(attribute);
        }

        public System.Collections.IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }
}
