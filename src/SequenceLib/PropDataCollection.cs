using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Welvitor.SequenceLib
{
    /// <summary>
    /// Collection of PropEditBase (and derived) objects.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class PropDataCollection : IEnumerable
    {
        #region VariableChanged event
        /// <summary>
        /// Event to indicate the property *has* been changed
        /// </summary>
        public event VariableChangedHandler VariableChanged = null;
        /// <summary>
        /// Delegate definition for VariableChanged event.
        /// </summary>
        public delegate void VariableChangedHandler(object sender, VariableChangedEventArgs e);
        /// <summary>
        /// Class definition for event argument object containing
        /// current value of the changed property
        /// </summary>
        public class VariableChangedEventArgs
        {
            private PropEditBase data;
            private bool sourceIsPropEdit;
            public VariableChangedEventArgs(PropEditBase dataItem, bool sourceIsPropEdit)
            {
                this.data = dataItem;
                this.sourceIsPropEdit = sourceIsPropEdit;
            }
            public PropEditBase Data { get { return this.data; } }
            public bool SourceIsPropertyEditor { get { return this.sourceIsPropEdit; } }
        }

        internal void CallVariableChanged(PropEditBase data, bool sourceIsPropEdit)
        {
            // With no subscribers the change goes unreported; nothing is queued for later
            // handlers.
            if (VariableChanged != null)
                VariableChanged(this, new VariableChangedEventArgs(data, sourceIsPropEdit));
        }
        #endregion

        #region ValidateProperty event
        /// <summary>
        /// Event to indicate the property is about to be changed
        /// </summary>
        public event ValidatePropertyHandler ValidateProperty = null;
        /// <summary>
        /// Delegate definition for ValidateProperty event.
        /// </summary>
        public delegate void ValidatePropertyHandler(object sender, ValidatePropertyEventArgs e);
        /// <summary>
        /// Class definition for event argument object containing
        /// the proposed content of the property
        /// </summary>
        public class ValidatePropertyEventArgs : VariableChangedEventArgs
        {
            string content;
            bool bCancel = false;

            public ValidatePropertyEventArgs(PropEditBase data, bool sourceIsPropEdit, string content)
                : base(data, sourceIsPropEdit)
            {
                this.content = content;
            }
            /// <summary>
            /// CallValidateProperty sets this when the item rejects the content; handlers may also
            /// set it to reject.
            /// </summary>
            public bool Cancel { get { return this.bCancel; } set { this.bCancel = value; } }
            public string Content { get { return this.content; } }
        }
        public void CallValidateProperty(ValidatePropertyEventArgs e)
        {
            // The item's own Validate runs first; on rejection Cancel is set and ValidateProperty
            // handlers are never raised.
            if (!e.Data.Validate(e.Content))
            {
                e.Cancel = true;
                return;
            }
            if (ValidateProperty != null)
                ValidateProperty(this, e);
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Contains collection of data objects.
        /// </summary>
        ArrayList m_itemList = new ArrayList();

        /// <summary>
        /// Stays null until set, and Clone copies it as is.
        /// </summary>
        string m_helpTopic = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public PropDataCollection()
        {
        }
        #endregion // Constructor

        #region Methods
        /// <summary>
        /// Adds an entry to the collection.
        /// </summary>
        /// <param name="item">Entry to add to collection.</param>
        public void Add(PropEditBase item)
        {
            m_itemList.Add(item);
            // Duplicates and repeated variable names are not rejected; the string indexer returns
            // the first match.
            item.Parent = this;
        }
        public PropEditBase this[int index]
        {
            get
            {
                // Checked here so callers get IndexOutOfRangeException with a property message,
                // not ArrayList's own exception.
                if (index < 0 || index >= m_itemList.Count)
                    throw new IndexOutOfRangeException("Property index out of range");
                return (PropEditBase)m_itemList[index];
            }
        }
        public PropEditBase this[string varName]
        {
            get
            {
                // Linear, case-sensitive ordinal comparison; returns null when no entry matches,
                // so callers must check.
                foreach (PropEditBase entry in m_itemList)
                {
                    if (entry.Variable == varName)
                    {
                        return entry;
                    }
                }
                return null;
            }
        }
        #endregion // Methods

        #region Methods and Properties - cloning support

        /// <summary>
        /// Clone method providing copy-by-value semantics for PropEditBase objects.
        /// </summary>
        /// <returns></returns>
        public PropDataCollection Clone()
        {
            // Each entry is cloned and re-added through Add, so the copies point their Parent at
            // the new collection; event subscribers are not copied.
            PropDataCollection temp = new PropDataCollection();
            temp.HelpTopic = m_helpTopic;
            foreach (PropEditBase entry in m_itemList)
            {
                temp.Add((PropEditBase)entry.Clone());
            }
            return temp;
        }

        /// <summary>
        /// Accessor for the number of entries in the collection.
        /// </summary>
        public int Count
        {
            get { return m_itemList.Count; }
        }
        /// <summary>
        /// Returns the live list, not a copy; items added through it bypass Add and get no Parent.
        /// </summary>
        public ArrayList PropDataArray
        {
            get { return m_itemList; }
        }

        public string HelpTopic
        {
            get { return m_helpTopic; }
            set { m_helpTopic = value; }
        }

        #endregion


        /// <summary>
        /// Walks the live list with no change tracking, so edits during enumeration go undetected.
        /// Current returns null before the first MoveNext and past the end instead of throwing.
        /// </summary>
        private class PropDataEnumerator : IEnumerator
        {
            private ArrayList m_itemList;
            private int m_location = -1;

            public PropDataEnumerator(ArrayList itemList)
            {
                m_itemList = itemList;
            }
            public void Reset()
            {
                m_location = -1;
            }
            public object Current
            {
                get
                {
                    if (m_location < 0 || m_location >= m_itemList.Count)
                        return null;
                    return m_itemList[m_location];
                }
            }
            public bool MoveNext()
            {
                // Further calls past the end keep increasing the position; Current's bounds check
                // keeps that harmless.
                m_location++;
                return m_location < m_itemList.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new PropDataEnumerator(m_itemList);
        }
    }
}
