/*
 * Wraps a DataTable whose rows hold a key in column 0, a string-encoded value in column 1 and an
 * integer data-type code in column 2, and exposes it as a read-only non-generic collection.
 * Lookups by key or by index pass the stored string and the row's type code to
 * DataTypeUtils.GetValue to get a typed object. The nested enumerator walks the rows by index
 * through the int indexer and caches each converted value. ExportXml writes the raw column
 * contents rather than converted values. The table is held by reference, so later changes to it
 * show through.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Xml;
using System.Transactions;
using System.Collections.Generic;
using System.Data;

using Kingdee.ERP.HRMS.Common;
using Kingdee.ERP.HRMS.Data;
using Kingdee.ERP.HRMS.Xml;

namespace Kingdee.ERP.HRMS.Base.Workflow
{
    public class AttributeCollection : ICollection
    {
        private DataTable _data;

        public AttributeCollection(DataTable dt)
        {
            _data = dt;
        }

        public DataTable Data
        {
            get { return _data; }
        }

        public object this[string key]
        {
            get
            {
                string strKey;
                string strValue;
                DataType dataType;
                // Scans the rows in order and returns on the first match, so with duplicate keys
                // the earliest row wins; a key not found gives null.
                for (int i = 0; i < _data.Rows.Count; i++)
                {
                    strKey = (string)_data.Rows[i][0];
                    strValue = DbUtils.GetStringValue(_data.Rows[i][1]);
                    dataType = (DataType)DbUtils.GetInt32Value(_data.Rows[i][2]);

                    // String equality here is ordinal and case-sensitive.
                    if (strKey == key)
                    {
                        return DataTypeUtils.GetValue(strValue, dataType);
                    }
                }
                return null;
            }
        }

        public object this[int index]
        {
            get
            {
                // There is no bounds check here; an index outside 0 to Count-1 throws from the
                // Rows indexer.
                string strValue = DbUtils.GetStringValue(_data.Rows[index][1]);
                DataType dataType = (DataType)DbUtils.GetInt32Value(_data.Rows[index][2]);

                return DataTypeUtils.GetValue(strValue, dataType);
            }
        }

        public int Count
        {
            get
            {
                return _data.Rows.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new AttributeEnumerator(this);
        }

        public bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        public void CopyTo(Array array, int index)
        {
            // Values are converted before copying; for example, index 2 with three rows fills
            // array slots 2, 3 and 4.
            for (int i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }

        public XmlElement ExportXml(XmlDocument xmlDoc)
        {
            XmlElement xe;
            XmlElement topEle = xmlDoc.CreateElement("Attributes");
            for (int i = 0; i < Count; i++)
            {
                xe = xmlDoc.CreateElement("Item");

                xe.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Key", DbUtils.GetStringValue(_data.Rows[i][0])));
                xe.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "Value", DbUtils.GetStringValue(_data.Rows[i][1])));
                // The value is kept as its stored string and the type as its integer code, so the
                // export preserves the table's form.
                xe.AppendChild(XmlUtils.CreateXmlElement(xmlDoc, "DataType", DbUtils.GetInt32Value(_data.Rows[i][2])));

                topEle.AppendChild(xe);
            }

            return topEle;
        }

        private class AttributeEnumerator : IEnumerator
        {
            int _index;
            AttributeCollection _list;
            object _currentElement;

            public AttributeEnumerator(AttributeCollection attributeCollection)
            {
                _index = -1;
                _list = attributeCollection;
            }

            public bool MoveNext()
            {
                // With Count 3, successive calls move the index through 0, 1 and 2, each returning
                // true; the fourth call sets the index to 3 and returns false.
                if (_index < _list.Count - 1)
                {
                    _index++;
                    // The value is converted once per move, so Current returns this cached object.
                    _currentElement = _list[_index];
                    return true;
                }
                else
                {
                    _index = _list.Count;
                    return false;
                }
            }

            public void Reset()
            {
                _currentElement = null;
                _index = -1;
            }

            public object Current
            {
                get
                {
                    // Current throws both before the first MoveNext and after the end has been
                    // passed.
                    if (_index == -1)
                    {
                        throw new InvalidOperationException(HRMSRuntime.FormatResourceString("ListEnumCurrentOutOfRange"));
                    }
                    if (_index >= _list.Count)
                    {
                        throw new InvalidOperationException(HRMSRuntime.FormatResourceString("ListEnumCurrentOutOfRange"));
                    }
                    return _currentElement;
                }
            }
        }
    }
}
