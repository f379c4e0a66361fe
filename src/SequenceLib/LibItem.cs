using System;
using System.Xml;
using System.ComponentModel;
using Welvitor.Sequencer;
using Welvitor.DataBase;


namespace Welvitor.SequenceLib
{
    /// <summary>
    /// Base class containing the "blueprint" definition for all sequence entries.
    /// </summary>
    public class LibItem
    {
        /// <summary>
        /// Set from the list the entry was read from: systemList gives System, internalList gives
        /// Internal, shellList gives External. Only External entries declare their own variables
        /// and categories.
        /// </summary>
        public enum TestExeMode
        {
            System,
            External,
            Internal
        }

        //Standard operations for foundation nodes.
        public const string s_generalCategory = "General";
        public const string s_nameVar = "Name";
        public const string s_activeVar = "Active";
        public const string s_waitVar = "WaitTime";
        public const string s_runtimesVar = "RunTimes";
        public const string s_repeatDelayVar = "RepeatDelay";

        //Standard sequence operations
        public const string s_ROOT = "ROOT";
        public const string s_SERVICE_MODEL = "SERVICE_MODEL";
        public const string s_PARALLEL_SEQUENCE = "PARALLEL_SEQUENCE";
        public const string s_DEVICE_NODE = "DEVICE_NODE";
        public const string s_DEVICEFREE_NODE = "DEVICEFREE_NODE";

        TestExeMode m_testExeMode = TestExeMode.System;

        //Identifier and version of the entry.
        string m_id;
        string m_version;

        //Back pointer to the owner.
        SequenceLibrary m_parent;

        //Text to display when mouse idles over current node in the tree view.
        string m_tooltip = "";
        string m_iconName = "";
        /// <summary>
        /// -1 means no image index has been assigned.
        /// </summary>
        int m_imageIndex = -1;
        /// <summary>
        /// Stays Optional unless the library's connectRequired attribute is required, disallowed or
        /// dontCare.
        /// </summary>
        private ConnectRequirements connectionRequirement = ConnectRequirements.Optional;
        bool parallelAllowed = true;

        //Collection of property editor templates. Each entry in the collection
        //  can be cloned and used in an instance of the test unit.
        PropDataCollection m_propertyList = new PropDataCollection();

        //Export formats of the entry.
        DsaExportCollection dsaExportFormat = null;

        //Help topic of the entry.
        private string helpName = null;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="parent">Reference to the library that instantiated this entry.</param>
        /// <param name="id">Id attribute decoded from the XML.</param>
        /// <param name="version">Version attribute decoded from the XML.</param>
        /// <param name="mode">Execution mode of the test.</param>
        protected LibItem(SequenceLibrary parent, string id, string version, TestExeMode mode)
        {
            // Id, version and mode are fixed here; there are no setters for them.
            m_parent = parent;
            m_id = id;
            m_version = version;
            m_testExeMode = mode;
        }

        #region AddProp functions
        /// <summary>
        /// Adds a new category entry to the property list.
        /// </summary>
        /// <param name="name"></param>
        internal virtual void AddCategory(string name)
        {
            // Category entries hold a null value.
            m_propertyList.Add(new PropCategoryItem(name));
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a string datatype. The value will have to be verified by the caller.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropStringItem AddStringProperty(string varName, ValidPropDataTypes type)
        {
            PropStringItem ret = new PropStringItem(varName, type);
            m_propertyList.Add(ret);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a string datatype using a loaded configuration. 
        /// The value will have to be verified by the caller.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="label"></param>
        /// <param name="toolTip"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        internal PropStringItem AddStringProperty(string varName, string label, 
                        string toolTip, string sValue, ValidPropDataTypes type)
        {
            // The typed overload adds the item to the list first; label, tooltip and value are
            // then set on that same item. AllowEmpty and MaxChars keep their defaults, so sValue
            // is stored as given.
            PropStringItem ret = AddStringProperty(varName, type);
            ret.Label = label;
            ret.ToolTip = toolTip;
            ret.SetValue(sValue, false);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a bool datatype.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropBoolItem AddBoolProperty(string varName)
        {
            PropBoolItem ret = new PropBoolItem(varName);
            m_propertyList.Add(ret);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a bool datatype using a loaded configuration.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="label"></param>
        /// <param name="toolTip"></param>
        /// <param name="bValue"></param>
        /// <returns></returns>
        internal PropBoolItem AddBoolProperty(string varName, string label, string toolTip, bool bValue)
        {
            // The item is already in the list when its value is set, so the change is reported to
            // that list.
            PropBoolItem ret = AddBoolProperty(varName);
            ret.Label = label;
            ret.ToolTip = toolTip;
            ret.SetValue(bValue, false);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// an integer datatype.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropIntegerItem AddIntegerProperty(string varName)
        {
            PropIntegerItem ret = new PropIntegerItem(varName);
            m_propertyList.Add(ret);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// an integer datatype using a loaded configuration.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="label"></param>
        /// <param name="toolTip"></param>
        /// <param name="iValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="bShowInfinite"></param>
        /// <returns></returns>
        internal PropIntegerItem AddIntegerProperty(string varName, string label, string toolTip,
                    int iValue, int minValue, int maxValue, bool bShowInfinite, bool bDefault = false, int defaultValue = 0)
        {
            // Limits and flags are assigned before SetValue. SetValue receives the text "Default"
            // when bDefault is set, and the decimal text of iValue otherwise, e.g. 5 gives "5".
            PropIntegerItem ret = AddIntegerProperty(varName);
            ret.Label = label;
            ret.ToolTip = toolTip;
            ret.MaxValue = maxValue;
            ret.MinValue = minValue;
            ret.AllowInfinite = bShowInfinite;
            ret.AllowDefault = bDefault;
            ret.DefaultValue = defaultValue;
            ret.SetValue(bDefault ? "Default" : iValue.ToString(), false);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a double datatype.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropFloatItem AddFloatProperty(string varName)
        {
            PropFloatItem ret = new PropFloatItem(varName);
            m_propertyList.Add(ret);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a double datatype using a loaded configuration.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="label"></param>
        /// <param name="toolTip"></param>
        /// <param name="fValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        internal PropFloatItem AddFloatProperty(string varName, string label, string toolTip,
                        double fValue, double minValue, double maxValue, int digits, bool bDefault, double defaultValue)
        {
            // fValue is formatted with "f" in the current culture, e.g. 1.5 gives "1.50" under
            // en-US. When bDefault is set, "Default" is stored instead.
            PropFloatItem ret = AddFloatProperty(varName);
            ret.Label = label;
            ret.ToolTip = toolTip;
            ret.MaxValue = maxValue;
            ret.MinValue = minValue;
            ret.Precision = digits;
            ret.AllowDefault = bDefault;
            ret.DefaultValue = defaultValue;
            ret.SetValue(bDefault ? "Default" : fValue.ToString("f"), false);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a predefined enumeration type.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropEnumItem AddEnumProperty(string varName)
        {
            PropEnumItem ret = new PropEnumItem(varName);
            m_propertyList.Add(ret);
            return ret;
        }

        /// <summary>
        /// Adds a new data entry to the properties list for the test node. Based on
        /// a predefined enumeration type. The string is not verified, but rather assumed
        /// to be correct from the Xml.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        internal PropEnumItem AddEnumProperty(string varName, string label, string toolTip, 
                        string[] names, string[] values, string current)
        {
            // Assign selects the first name. An empty current therefore falls back to names[0],
            // and an unknown current leaves the first entry selected. With names null, nothing is
            // selected and SetValue is skipped.
            PropEnumItem ret = AddEnumProperty(varName);
            ret.Label = label;
            ret.ToolTip = toolTip;
            ret.Assign(names, values);
            if (names != null)
                ret.SetValue((current.Length == 0) ? names[0] : current, false);
            return ret;
        }
        #endregion

        protected SequenceLibrary Parent
        {
            get { return m_parent; }
        }

        public string Id
        {
            get	{ return m_id;}
        }
        public string Version
        {
            get { return m_version;}
        }

        public TestExeMode ExeMode
        {
            get { return this.m_testExeMode; }
        }

        public int ImageIndex
        {
            get	{ return m_imageIndex;}
            set	{ m_imageIndex = value;}
        }
        public string ToolTip
        {
            get	{ return m_tooltip;}
            set { m_tooltip = value; }
        }
        public string IconFileName
        {
            get	{ return m_iconName;}
            set { m_iconName = value; }
        }

        public PropDataCollection DefaultProperties
        {
            get { return m_propertyList; }
        }

        public ConnectRequirements ConnectionRequirement
        {
            get { return connectionRequirement; }
            set { connectionRequirement = value; }
        }

        public bool ParallelAllowed
        {
            get { return parallelAllowed; }
            set { parallelAllowed = value; }
        }

        internal DsaExportCollection DsaExportFormats
        {
            get { return dsaExportFormat; }
            set { dsaExportFormat = value; }
        }

        internal string HelpName
        {
            get { return helpName; }
            set 
            { 
                helpName = value;
                // The topic is mirrored into the property list; setting it here keeps both in
                // step.
                m_propertyList.HelpTopic = helpName;
            }
        }

        internal bool IsFinalTest
        {
            // True for UserLibItem and any subclass of it.
            get { return (this is UserLibItem); }
        }
    }
}
