using System;
using System.Resources;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// Represents one sequence
	/// </summary>
	[ComVisible(false)]
	public class SequenceTest
	{
		/// <summary>
		/// Created once and shared by all user-test menu entries. CreateMenuItem builds new
		/// handlers on each call.
		/// </summary>
		private EventHandler	addEvent;
		private EventHandler	insertEvent;

		// Members
		private TestItem	m_root = null;
		private TestItem	m_selectedNode = null;
		private bool		m_bIsDirty = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public SequenceTest()
		{
			addEvent = new EventHandler(AddNode);
			insertEvent = new EventHandler(InsertNode);
		}

		/// <summary>
		/// Replaces the global library before building the tree. On failure m_root is null while
		/// the new library stays in place.
		/// </summary>
		internal bool CreateDefaultTest()
		{
			m_bIsDirty = false;

			TestLibrary	library = new TestLibrary();
			if(!library.Open())
				return false;
			// Assigned first because node constructors and menu building read the library through
			// Core.
			Core.SequencerLibrary = library;

			try
			{
				// The default tree is the root with one active service model.
				m_root = new RootNode(this,library["ROOT"],true);
				m_root.Nodes.Add(new ModelNode(this,library["SERVICE_MODEL"],true));
				return true;
			}
			catch(Exception exp)
			{
				MessageBox.Show(exp.Message,"Unhandled Sequence Edit Error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				m_root = null;
				return false;
			}
		}



		#region Manipulating Sequences

		/// <summary>
		/// Add a new test node
		/// </summary>
		/// <param name="sender">MenuItem</param>
		/// <param name="e">Args</param>
		void AddNode(object sender,EventArgs e)
		{
			if(m_selectedNode==null)
				return;

			// Paired with EndUpdate below. After the new node is added, node.TreeView is this same
			// tree.
			m_selectedNode.TreeView.BeginUpdate();	// Stop redraw until we are completed
			TestLibrary	library = Core.SequencerLibrary;
			TestItem		node = null;
			bool			bEnabled = m_selectedNode.Checked;

			// Default inserts are ok in folders, but not helpful in sequences
			if(m_selectedNode.LibraryEntry.Id=="ROOT")
			{
				// Add this model, check for model currently enable
				if(m_selectedNode.Nodes.Count>0)
				{
					// Keeps at most one model checked under a checked root. Example: root checked
					// and one model already checked, so the new model starts unchecked.
					if(bEnabled)
					{
						// Search for any checked node in this sequence
						bool	bModelEnabled = false;
						foreach(TreeNode treeNode in m_selectedNode.Nodes)
						{
							if(treeNode.Checked)
							{
								bModelEnabled = true;
								break;
							}
						}
						bEnabled = !bModelEnabled;	// Invert and use as new model state
					}
				}
				node = new ModelNode(this,library["SERVICE_MODEL"],bEnabled);
			}
			else
			{
				// The menu text is the library id, set by CreateMenuItem and AppendUserMenuList,
				// so it doubles as the library key.
				MenuItem	menuItem = sender as MenuItem;
				switch(menuItem.Text)
				{
				case "DEVICE_NODE":
					node = new DeviceNode(this,library["DEVICE_NODE"],bEnabled);
					break;
				case "DEVICEFREE_NODE":
					node = new DeviceFreeNode(this,library["DEVICEFREE_NODE"],bEnabled);
					break;
				case "PARALLEL_SEQUENCE":
					node = new ParallelNode(this,library["PARALLEL_SEQUENCE"],bEnabled);
					(node as ParallelNode).IsDeviceContainer = (m_selectedNode is ModelNode);
					break;
				default:
					node = new UserTestNode(this,library[menuItem.Text],bEnabled);
					break;
				}
			}

			// The creation dialog runs before the node joins the tree.
			node.AfterCreate();						// Show dialog when creating node
			m_selectedNode.Nodes.Add(node);			// Add to selected node
			m_selectedNode.ExpandAll();				// Display sub nodes etc
			// node.TreeView is only set once the node has been added.
			node.TreeView.SelectedNode = node;		// show new node as the current selected

			node.TreeView.EndUpdate();				// Restart to redraw
			m_bIsDirty = true;
		}

		/// <summary>
		/// Insert a new node before the current
		/// </summary>
		/// <param name="sender">MenuItem</param>
		/// <param name="e">Args</param>
		void InsertNode(object sender,EventArgs e)
		{
			// The selected node must have a parent. The root's menu offers no Insert.
			if(m_selectedNode==null)
				return;

			m_selectedNode.TreeView.BeginUpdate();	// Stop redraw until we are completed
			TestLibrary	library = Core.SequencerLibrary;
			TestItem		node = null;
			bool			bEnabled = m_selectedNode.Checked;

			MenuItem	menuItem = sender as MenuItem;
			switch(menuItem.Text)
			{
			case "SERVICE_MODEL":
				// Inserted models always start unchecked, unlike other nodes, which copy the
				// selected node's state.
				node = new ModelNode(this,library["SERVICE_MODEL"],false);
				break;
			case "DEVICE_NODE":
				node = new DeviceNode(this,library["DEVICE_NODE"],bEnabled);
				break;
			case "DEVICEFREE_NODE":
				node = new DeviceFreeNode(this,library["DEVICEFREE_NODE"],bEnabled);
				break;
			case "PARALLEL_SEQUENCE":
				node = new ParallelNode(this,library["PARALLEL_SEQUENCE"],bEnabled);
				(node as ParallelNode).IsDeviceContainer = (m_selectedNode.Parent is ModelNode);
				break;
			default:
				node = new UserTestNode(this,library[menuItem.Text],bEnabled);
				break;
			}

			node.AfterCreate();							// Show dialog when creating node
			// The selected node moves down one place. Example: selected at index 2, the new node
			// takes 2 and the selected node moves to 3.
			m_selectedNode.Parent.Nodes.Insert(m_selectedNode.Index,node);	// Insert
			m_selectedNode.Parent.Expand();				// Display sub nodes etc
			node.TreeView.SelectedNode = node;			// show new node as the current selected
			node.TreeView.EndUpdate();					// Restart to redraw
			m_bIsDirty = true;
		}
		#endregion


		#region Load and Save
		/// <summary>
		/// Save this sequence
		/// </summary>
		/// <param name="fileName">File to save to</param>
		/// <returns>True if saved</returns>
		internal bool SaveSequence(string fileName)
		{
			// Layout is sequencer, configuration, root variables, then subtree. LoadSequence reads
			// the sections in exactly this order.
			XmlTextWriter	tw = null;

			try
			{
				// A null encoding makes the writer emit UTF-8 and omit the encoding declaration.
				tw = new XmlTextWriter(fileName,null);
				tw.Formatting = Formatting.Indented;
				tw.Indentation = 3;
				tw.WriteStartDocument();
				tw.WriteStartElement("sequencer");
				tw.WriteAttributeString("version","1.0");

				// Data area
				SaveConfiguration(tw);
				tw.WriteStartElement("variables");
				SaveActive(tw,m_root);		// Model and state
				tw.WriteEndElement();

				// Save sub nodes
				if(m_root.Nodes.Count>0)
				{
					SaveNode(tw,m_root.Nodes);
				}

				tw.WriteEndElement();
				tw.WriteEndDocument();
				tw.Flush();
				tw.Close();
				// The dirty flag is cleared only after a complete write. On failure it stays set.
				m_bIsDirty = false;
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,"Sequence Save",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				if(tw!=null)
					tw.Close();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Convert a rectangle to string
		/// </summary>
		/// <param name="rc">Rectangle</param>
		/// <returns>Rectangle as string</returns>
		private string RectangleToString(Rectangle rc)
		{
			// Format is "x,y,width,height", e.g. "10,20,300,400", read back by StringToRectangle.
			return string.Format("{0},{1},{2},{3}",rc.X,rc.Y,rc.Width,rc.Height);
		}

		/// <summary>
		/// Save the configuration data of the control manager
		/// </summary>
		/// <param name="tw">Text Writer</param>
		private void SaveConfiguration(XmlTextWriter tw)
		{
			// Child order matters: the parsers expect treeControl, properties, statusView, then
			// export.
			tw.WriteStartElement("configuration");

			// Tree control position
			tw.WriteStartElement("treeControl");
			tw.WriteStartElement("position");
			tw.WriteString(RectangleToString(Core.SequencerViewBounds));
			tw.WriteEndElement();
			tw.WriteEndElement();

			// Properties window
			tw.WriteStartElement("properties");
			tw.WriteStartElement("position");
			tw.WriteString(RectangleToString(Core.PropertyViewBounds));
			tw.WriteEndElement();
			tw.WriteEndElement();

			// Message Window
			tw.WriteStartElement("statusView");
			tw.WriteStartElement("position");
			tw.WriteString(RectangleToString(Core.StatusViewBounds));
			tw.WriteEndElement();
			tw.WriteStartElement("numberOfLines");
			tw.WriteString(Configuration.StatusView.NumberOfLines.ToString());
			tw.WriteEndElement();
			tw.WriteStartElement("saveToFile");
			tw.WriteString(Configuration.StatusView.CreateLogFile.ToString());
			tw.WriteEndElement();
			tw.WriteEndElement();

			// Export configuration
			tw.WriteStartElement("export");
			tw.WriteStartElement("utcMode");
			tw.WriteString(Configuration.Export.ExportTimeAsUTC.ToString());
			tw.WriteEndElement();
			tw.WriteStartElement("prefix");
			tw.WriteString(Configuration.Export.Prefix);
			tw.WriteEndElement();
			tw.WriteEndElement();

			// End of configuration
			tw.WriteEndElement();
		}

		/// <summary>
		/// Save a level of tree nodes
		/// </summary>
		/// <param name="tw">Text writer</param>
		/// <param name="parent">treenode collection</param>
		private void SaveNode(XmlTextWriter tw, TreeNodeCollection parent)
		{
			// Writes one subtree per level. Each child is a node holding its variables and then
			// its own subtree; the end element below closes the node opened by SaveStartNode.
			tw.WriteStartElement("subtree");
			foreach(TreeNode treeNode in parent)
			{
				// Every tree node is assumed to be a TestItem.
				TestItem	node = treeNode as TestItem;
				SaveStartNode(tw,node);
				SaveVariables(tw,node);
				if(node.Nodes.Count>0)
					SaveNode(tw,node.Nodes);
				tw.WriteEndElement();
			}
			tw.WriteEndElement();
		}

		/// <summary>
		/// Save name variable
		/// </summary>
		/// <param name="tw">XmlTextWriter</param>
		/// <param name="item">Item to save</param>
		private void SaveLabel(XmlTextWriter tw, TestItem item)
		{
			SaveCommonVariable(tw,"Name",item.Text);
		}

		/// <summary>
		/// Save active variable
		/// </summary>
		/// <param name="tw">XmlTextWriter</param>
		/// <param name="item">Item to save</param>
		private void SaveActive(XmlTextWriter tw, TestItem item)
		{
			SaveCommonVariable(tw,"Active",(item.Checked)?"true":"false");
		}

		/// <summary>
		/// Save a generic variable
		/// </summary>
		/// <param name="tw">Xml Text writer</param>
		/// <param name="name">Variable name</param>
		/// <param name="content">Variable value</param>
		private void SaveCommonVariable(XmlTextWriter tw, string name, string content)
		{
			tw.WriteStartElement("variable");
			tw.WriteAttributeString("name",name);
			tw.WriteAttributeString("value",content);
			tw.WriteEndElement();
		}

		/// <summary>
		/// Save a start element
		/// </summary>
		/// <param name="tw">Text writer</param>
		/// <param name="item">Item to start</param>
		private void SaveStartNode(XmlTextWriter tw, TestItem item)
		{
			tw.WriteStartElement("node");
			tw.WriteAttributeString("type",item.LibraryEntry.Id);
		}

		/// <summary>
		/// Save a variable entry
		/// </summary>
		/// <param name="tw">Text writer</param>
		/// <param name="item">Item to start</param>
		private void SaveVariables(XmlTextWriter tw, TestItem item)
		{
			tw.WriteStartElement("variables");
			SaveLabel(tw,item);
			SaveActive(tw,item);

			SequenceLib.PropDataCollection	list = item.PropertyList;
			if(list!=null)
			{
				foreach(SequenceLib.PropDataBase data in list)
				{
					// Variables of unknown type are not saved
					if(data.DataType == SequenceLib.ValidPropDataTypes.Unknown)
						continue;

					// Name and Active were already written by SaveLabel and SaveActive. Skipping
					// them here avoids duplicate entries.
					switch(data.Variable)
					{
					case "Name":
					case "Active":	continue;
					default:		break;		// Remaining valid string only
					}
					SaveCommonVariable(tw,data.Variable,data.ToString());
				}
			}

			tw.WriteEndElement();
		}

		/// <summary>
		/// Load a sequence
		/// </summary>
		/// <param name="fileName">Filename to load</param>
		/// <returns>true if loaded</returns>
		internal bool LoadSequence(string fileName)
		{
			// Create/open library
			TestLibrary	library = new TestLibrary();
			// The library is replaced even when the file turns out not to exist. The old tree is
			// kept in that case.
			if(!library.Open())
				return false;
			Core.SequencerLibrary = library;

			// Open and parse file
			if(!File.Exists(fileName))
				return false;

			XmlTextReader	tr = null;
			// Any parse failure restores the previous tree. Configuration values parsed before the
			// failure stay applied.
			TestItem	prevRoot = m_root;
			m_root = null;
			try
			{
				tr = new XmlTextReader(fileName);
				// External entities and DTDs are not resolved.
				tr.XmlResolver = null;
				tr.WhitespaceHandling = WhitespaceHandling.Significant;

				// Skip to the first element
				while(tr.Read())
				{
					if(tr.NodeType==XmlNodeType.Element || tr.Name=="sequencer")
						break;
				}
				
				// Not a valid file if we are at the end now
				if(tr.EOF)
					throw new ApplicationException("Not a sequencer file");

				// Now we can read and can go through to each element down
				tr.Read();

				// Configuration sections
				ParseConfiguration(tr);

				// Main sequence
				m_root = new RootNode(this,library["ROOT"],true);
				ParseNode(tr,m_root);
				
				// File end check
				if(tr.EOF || tr.NodeType!=XmlNodeType.EndElement || tr.Name != "sequencer")
					throw new ApplicationException("sequencer file structure");

				m_bIsDirty = false;	// Remove any dirty flags
				return true;
			}
			catch(Exception exp)
			{
				MessageBox.Show(exp.Message,"Sequence Load Error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				m_root = prevRoot;
				return false;
			}
			finally
			{
				if(tr!=null)
					tr.Close();
			}
		}

		/// <summary>
		/// Parse the configuration section
		/// </summary>
		/// <param name="tr">XmlTextReader</param>
		private void ParseConfiguration(XmlTextReader tr)
		{
			// Returns without consuming anything when the first element is not configuration, so
			// files without that section still load.
			while(!tr.EOF)
			{
				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "configuration")
						return;		// No configuration available

					tr.Read();		// Jump in to the element
					ParseTreeControl(tr);
					ParseProperties(tr);
					ParseStatusView(tr);
					ParseExport(tr);
					break;

				case XmlNodeType.EndElement:
					tr.Read();		// Leave element
					// Reached at </configuration> after the four section parsers.
					return;			// We only cater for one configuration section

				default:			// Skip anything else
					tr.Read();
					break;
				}
			}
		}

		/// <summary>
		/// Convert a string to rectangle
		/// </summary>
		/// <param name="s">the string</param>
		/// <returns>The rectangle</returns>
		private Rectangle StringToRectangle(string s)
		{
			// A wrong field count yields Rectangle.Empty. A non-numeric field throws and aborts
			// the load.
			string[]	parts = s.Split(',');
			if(parts.Length != 4)
				return Rectangle.Empty;
			return new Rectangle(int.Parse(parts[0]),int.Parse(parts[1]),int.Parse(parts[2]),int.Parse(parts[3]));
		}

		/// <summary>
		/// Skip to next element use for simple parsing
		/// </summary>
		/// <param name="tr">Text reader</param>
		private void SkipToElement(XmlTextReader tr)
		{
			// Stops on an element or at end of file. The caller checks the name.
			while(!tr.EOF)
			{
				// Stop at the next element or the end of the file
				if(tr.NodeType == XmlNodeType.Element)
					break;
				
				tr.Read(); 
			}
		}

		/// <summary>
		/// Load the tree control position
		/// </summary>
		/// <param name="tr">Text reader</param>
		private void ParseTreeControl(XmlTextReader tr)
		{
			while(!tr.EOF)
			{
				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "treeControl")
						return;		// Only lonely configurations
					
					// First goes the position
					tr.Read();
					SkipToElement(tr);
					if(tr.Name != "position")
						return;	

					// ReadString leaves the reader at the end of position. The loop's Read then
					// moves on.
					Core.SequencerViewBounds = StringToRectangle(tr.ReadString());
					break;
			
				case XmlNodeType.EndElement:
					if(tr.Name == "treeControl")
					{
						tr.Read();
						return;	
					}
					break;
				}
				tr.Read(); 
			}
		}

		/// <summary>
		/// Load the properties controls
		/// </summary>
		/// <param name="tr">Text Reader</param>
		private void ParseProperties(XmlTextReader tr)
		{
			while(!tr.EOF)
			{
				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "properties")
						return;		// Only lonely configurations
					// First goes the position
					tr.Read();
					SkipToElement(tr);
					if(tr.Name != "position")
						return;	
					Core.PropertyViewBounds = StringToRectangle(tr.ReadString());
					break;
			
				case XmlNodeType.EndElement:
					if(tr.Name == "properties")
					{
						tr.Read();
						return;	
					}
					break;
				}
				tr.Read(); 
			}
		}

		/// <summary>
		/// Load the message view configuration
		/// </summary>
		/// <param name="tr">Text Reader</param>
		private void ParseStatusView(XmlTextReader tr)
		{
			while(!tr.EOF)
			{
				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "statusView")
						return;		// Only lonely configurations
					// First goes the position
					tr.Read();
					SkipToElement(tr);
					if(tr.Name != "position")	// Position
						return;	
					Core.StatusViewBounds = StringToRectangle(tr.ReadString());

					SkipToElement(tr);
					if(tr.Name != "numberOfLines")// Number of lines to display
						return;	
					// int.Parse and bool.Parse throw on bad text, failing the whole load.
					// bool.Parse accepts the "True" and "False" written by SaveConfiguration.
					Configuration.StatusView.NumberOfLines = int.Parse(tr.ReadString());

					SkipToElement(tr);
					if(tr.Name != "saveToFile")	// File logging enabled
						return;	
					Configuration.StatusView.CreateLogFile = bool.Parse(tr.ReadString());
					break;
			
				case XmlNodeType.EndElement:
					if(tr.Name == "statusView")
					{
						tr.Read();
						return;	
					}
					break;
				}
				tr.Read(); 
			}
		}

		/// <summary>
		/// Load the export configuration
		/// </summary>
		/// <param name="tr">XmlTextReader</param>
		private void ParseExport(XmlTextReader tr)
		{
			while(!tr.EOF)
			{
				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "export")
						return;		// Only lonely configurations
					// First goes utc mode
					tr.Read();
					SkipToElement(tr);
					if(tr.Name != "utcMode")
						return;	
		
					Configuration.Export.ExportTimeAsUTC = bool.Parse(tr.ReadString());

					// Auto save was removed
					SkipToElement(tr);
					// Files may carry autoSave between utcMode and prefix. Its value is read and
					// discarded.
					if(tr.Name == "autoSave")
					{
						tr.ReadString();
						SkipToElement(tr);
					}

					// Model Prefix
					if(tr.Name != "prefix")
						return;	
		
					Configuration.Export.Prefix = tr.ReadString();

					break;
			
				case XmlNodeType.EndElement:
					if(tr.Name == "export")
					{
						tr.Read();
						return;	
					}
					break;
				}
				tr.Read(); 
			}
		}

		/// <summary>
		/// Parse a node
		/// </summary>
		/// <param name="tr">Xml Reader</param>
		/// <param name="item">Item</param>
		private void ParseNode(System.Xml.XmlTextReader tr,TestItem item)
		{
			while(true)
			{
				if(tr.EOF)
					return;
			
				if(tr.NodeType!=XmlNodeType.Element && tr.NodeType!=XmlNodeType.EndElement)
				{
					tr.Read();
					continue;
				}
				// End elements become "/name" so a single switch handles both kinds.
				string	name = (tr.NodeType==XmlNodeType.Element)?tr.Name:string.Format("/{0}",tr.Name);
				switch(name)
				{
				case "node":
				{
					// Get node Id
					string	type = tr.GetAttribute("type");
					if(type == null)
						throw new ApplicationException("Node is missing it's type");

					// Get lib entry
					SequenceLib.LibItem	libItem = Core.SequencerLibrary[type];
					// Node types not in the library are skipped up to </node>. The Read at the end
					// of the loop steps past it.
					if(libItem == null)
					{
						// Not supported type - move to end of node
						while(tr.Read())	// Read next item
						{
							if(tr.NodeType==XmlNodeType.EndElement && tr.Name=="node")
								break;
						}

						// At the end we must see an end node element
						if(tr.EOF) 
							return;
						break;
					}

					// Create test
					TestItem		newItem;
					switch(type)
					{
					case "SERVICE_MODEL":	newItem = new ModelNode(this,libItem,true);
						break;
					case "DEVICE_NODE":		newItem = new DeviceNode(this,libItem,true);
						break;
					case "DEVICEFREE_NODE":	newItem = new DeviceFreeNode(this,libItem,true);
						break;
					case "PARALLEL_SEQUENCE":newItem = new ParallelNode(this,libItem,true);
						break;
					default:				newItem = new UserTestNode(this,libItem,true);
						break;
					}

					tr.Read();		// Move to next element
					// The recursive call returns with the reader on </node>.
					ParseNode(tr,newItem);
					if(tr.EOF)
						return;	// We should see an end node now

					if(tr.Name != "node")
						throw new ApplicationException("Node "+type+" structure");

					// The creation step runs before the node is attached.
					newItem.AfterCreate();	// Reparent if necessary
					item.Nodes.Add(newItem);
				}
					break;

				case "variables":
					tr.Read();
					ParseVariables(tr,item);
					if(tr.EOF)
						return;	// We should see an end node now
					break;

				case "subtree":
					tr.Read();
					ParseNode(tr,item);
					if(tr.EOF)
						return;	// We should see an end node now
					// The recursive call must stop on </subtree>.
					if(tr.Name != "subtree")
						throw new ApplicationException("Subtree is missing end-element");
					break;

				// Returns with the reader still on the end element. The caller checks its name and
				// reads past it.
				case "/sequencer":
				case "/subtree":
				case "/node":
					return;

				default:
					throw new ApplicationException("Unknown entry "+tr.Name);
				}
				tr.Read();
			}
		}

		/// <summary>
		/// Parse common variables section
		/// </summary>
		/// <param name="tr">xml Reader</param>
		/// <param name="item">Item to assign varaibles to</param>
		private void ParseVariables(System.Xml.XmlTextReader tr, TestItem item)
		{
			// Returns on </variables> without consuming it; ParseNode's Read steps past. Any other
			// element, or end of file, throws.
			while(true)
			{
				if(tr.EOF)
					throw new ApplicationException("Incomplete variables section");

				switch(tr.NodeType)
				{
				case XmlNodeType.Element:
					if(tr.Name != "variable")
						throw new ApplicationException("Expected 'variable'");
				
					string	name = tr.GetAttribute("name");
					if(name==null)
						throw new ApplicationException("'variable' requires a 'name' attribute");

					string	content = tr.GetAttribute("value");
					if(content==null)
						throw new ApplicationException("'variable' requires a 'value' attribute");

					// Name and Active are applied through UpdateProperty like any other variable.
					item.UpdateProperty(name,content);
					break;

				case XmlNodeType.EndElement:
					if(tr.Name != "variables")
						throw new ApplicationException("Missing end element 'variables'");
					return;
				}
				
				tr.Read();
			}
		}
		#endregion

		/// <summary>
		/// Create a menu item using a library entry
		/// </summary>
		/// <param name="key">library key string</param>
		/// <returns>Menu Item</returns>
		internal MenuItem CreateMenuItem(string key, bool bAddNode)
		{
			EventHandler	h;
			if(bAddNode)
				h = new EventHandler(AddNode);
			else
				h = new EventHandler(InsertNode);
			// The key must exist in the library. The item text is the library id, which AddNode
			// and InsertNode switch on.
			return new MenuItem(Core.SequencerLibrary[key].Id,h);
		}

		/// <summary>
		/// Append the user list using the library list
		/// </summary>
		internal void AppendUserMenuList(Menu.MenuItemCollection menu,bool bAddNode,bool parallelNode)
		{
			// The parallel list serves Add inside a non-device parallel node. Every other call
			// site passes false.
			string[]	list = parallelNode?Core.SequencerLibrary.ParallelUserList:Core.SequencerLibrary.FullUserList;
			foreach(string item in list)
				menu.Add(item,bAddNode?addEvent:insertEvent);
		}


		#region Get and Set Accessors

		/// <summary>
		/// Accessor to the sequence root item
		/// </summary>
		internal TestItem Root
		{
			get { return m_root; }
		}

		/// <summary>
		/// Accessor to image list
		/// </summary>
		internal ImageList Images
		{
			get { return Core.SequencerLibrary.Images; }
		}
			
		/// <summary>
		/// Accessor to set a modified flag
		/// </summary>
		internal bool Dirty
		{
			get { return m_bIsDirty; }
			set { m_bIsDirty = value; }
		}

		/// <summary>
		/// Accessor to selected region (a test item in the tree)
		/// </summary>
		internal TreeNode SelectedNode
		{
			get { return m_selectedNode; }
			// Accepts null. Any other TreeNode that is not a TestItem throws InvalidCastException.
			set { m_selectedNode = (TestItem)value; }
		}

		/// <summary>
		/// Return a list of properties for the selected test
		/// </summary>
		internal Welvitor.SequenceLib.PropDataCollection PropertyList
		{
			get { return (m_selectedNode!=null)?m_selectedNode.PropertyList:null; }
		}

		/// <summary>
		/// Return active state of sequence
		/// </summary>
		internal bool IsActive
		{
			// False while no tree is loaded.
			get { return (m_root==null)?false:m_root.Checked; }
		}

		#endregion
	}
}
