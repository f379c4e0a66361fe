using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;

using Microsoft.Win32;

using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;

namespace Welvitor
{
	/// <summary>
	/// Loads the test library definitions together with their icons
	/// and provides access to the library entries.
	/// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class TestLibrary
	{
        const string SequencerKey = "SOFTWARE\\Agilent Technologies\\E6474A\\Sequencer";
        const string ResourceValue = "Resources";
        const string m_defaultFileName = "TestLibrary.xml";

        Hashtable m_testCollection = null;
        string[] m_fullUserList = null;            //ids of all user tests
        string[] m_parallelUserList = null;        //ids of the user tests allowed to run in parallel
        string m_iconPath = "";

        ImageList m_imageList = new ImageList();
        string m_helpFile = null;
        string m_treeHelp = null;
        string m_toolsHelp = null;
        /// <summary>
		/// Initializes a new class instance.
		/// </summary>
		public TestLibrary()
		{
		}

        /// <summary>
        /// Reads the xml file containing the test library.
        /// </summary>
        /// <param name="fileName">Full path and name of the test library .xml file</param>
        public bool Open(string fileName)
        {
            // Ends in a separator because icon file names are appended to it by plain
            // concatenation below.
            m_iconPath = Path.Combine(Path.GetDirectoryName(fileName), "icons") + Path.DirectorySeparatorChar;
            // The schema sits beside the library under the same name, e.g. TestLibrary.xml gives
            // TestLibrary.xsd.
            string schemaName = System.IO.Path.ChangeExtension(fileName, "xsd");
            m_imageList.ColorDepth = ColorDepth.Depth8Bit;
            m_imageList.ImageSize = new Size(16, 16);

            SequenceLibrary lib = new SequenceLibrary();
            try
            {
                lib.LoadSchema(schemaName);
                m_testCollection = lib.LoadLibrary(fileName);
                m_helpFile = lib.HelpFile;
                m_treeHelp = lib.HelpTreeControl;
                m_toolsHelp = lib.HelpTools;
            }
            catch (SequenceLibrary.SequenceLibraryException x)
            {
                MessageBox.Show(x.Message, "Sequence Library Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, "Sequence Library Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // j counts only icons that loaded, so each ImageIndex is the icon's position in
            // m_imageList. An entry without an icon, or whose icon fails, keeps its ImageIndex,
            // and loading goes on.
            int j = 0;
            // Hashtable order is not the file order, so image indices and the user lists follow
            // the table's order.
            foreach (DictionaryEntry entry in m_testCollection)
            {
                LibItem item = entry.Value as LibItem;
                if (item.IconFileName.Length > 0)
                {
                    try
                    {
                        Icon icon = new Icon(m_iconPath + item.IconFileName);
                        m_imageList.Images.Add(icon);
                        item.ImageIndex = j;
                        j++;
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(x.Message, "Sequence Icon Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            //Create list of the User tests.
            ArrayList userList = new ArrayList();
            ArrayList parallelList = new ArrayList();
            foreach (DictionaryEntry entry in m_testCollection)
            {
                LibItem item = (LibItem)entry.Value;
                // Every test not run in System mode is a user test; the parallel list is a subset
                // of it.
                if (item.ExeMode != LibItem.TestExeMode.System)
                {
                    userList.Add(entry.Key as string);
                    if (item.ParallelAllowed)
                        parallelList.Add(entry.Key as string);
                }
            }
            // With no matching tests the list stays null, not an empty array.
            if (userList.Count > 0)
            {
                m_fullUserList = new string[userList.Count];
                userList.CopyTo(m_fullUserList);
            }
            if (parallelList.Count > 0)
            {
                m_parallelUserList = new string[parallelList.Count];
                parallelList.CopyTo(m_parallelUserList);
            }
            return true;
        }

        /// <summary>
        /// Reads the xml file containing the test library
        /// using the default configuration
        /// </summary>
        public bool Open()
        {
            // The resource folder is the current directory only while the library loads.
            string savedDirectory  = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Core.ResourceLocation);
            bool result = Open(System.IO.Path.Combine(Core.ResourceLocation, m_defaultFileName));
            Directory.SetCurrentDirectory(savedDirectory);
            return result;
        }

		/// <summary>
		/// Provides access to the test library hash struct.
		/// </summary>
		internal LibItem this[string id]
		{
			// Use only after a successful Open; an unknown id gives null.
			get {return (LibItem)m_testCollection[id];} 
		}

		/// <summary>
		/// Gets the list of images used by the tree.
		/// </summary>
		internal ImageList Images
		{
			get {return m_imageList;}
		}

        internal Hashtable LibraryList
        {
            get { return m_testCollection; }
        }

        internal string[] FullUserList
        {
            get { return m_fullUserList; }
        }

        internal string[] ParallelUserList
        {
            get { return m_parallelUserList; }
        }

        internal string HelpFile
        {
            get { return m_helpFile; }
        }

        internal string HelpTreeControl
        {
            get { return m_treeHelp; }
        }

        internal string HelpTools
        {
            get { return m_toolsHelp; }
        }
	}
}
