/*
 * Reads an XML test library into a Hashtable of library items keyed by id, validating it against
 * schemas collected earlier by LoadSchema, so schemas must be loaded before LoadLibrary is called.
 * Every validation message, warning or error, goes through one callback that throws a
 * SequenceLibraryException. LoadLibrary walks the document in a fixed order: help settings,
 * optional default label and tooltip overrides, five built-in items, then the system, internal and
 * shell lists. All parse methods share one forward-only reader, and each returns positioned on its
 * own closing element, so their call order must match document order. Help paths and default
 * labels live in instance fields exposed through internal properties.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using Welvitor.Sequencer;
using Welvitor.DataBase;

namespace Welvitor.SequenceLib
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class SequenceLibrary
	{
		#region Constants
		/// <summary>
		/// Compared exactly against the version attribute of the library's root element and handed
		/// to each built-in item.
		/// </summary>
		private const string _version="1.0";
		#endregion

		#region Public exceptions
		/// <summary>
		/// Raised for library content problems and, through ValidationCallback, for every schema or
		/// document validation message.
		/// </summary>
		public class SequenceLibraryException:Exception
		{
			public SequenceLibraryException(string message) : base(message) {}
			public SequenceLibraryException(string message, Exception innerException) : base (message, innerException) {}
		}
		#endregion

		#region Help message text
      /// <summary>
      /// Built-in labels and tooltips for the common test properties. ParseDefaultNameNode
      /// overwrites a pair when the library's defaultNames section names it. Nothing resets them
      /// between loads, so a later library without that section keeps the earlier values.
      /// </summary>
      private string nameLabel="Name";
		private string nameTooltip="Name of test";
   	private string activeLabel="Active";
   	private string activeTooltip="Set if test and sub tests are active";
   	private string waitLabel="Wait time after completion [seconds]";
   	private string waitTooltip="Time to wait in seconds after test has completed";
   	private string runTimesLabel="Number of times to run";
   	private string runTimesTooltip="Number of times to run this test";
   	private string repeatDelayLabel="Minimum repeat duration [seconds]";
   	private string repeatDelayTooltip="Minimum detime before next test cycle";
		#endregion
		
		#region Private data
		/// <summary>
		/// Accumulates every schema passed to LoadSchema. Each LoadLibrary call adds the whole set
		/// to its validating reader.
		/// </summary>
		private XmlSchemaCollection m_schemas = new XmlSchemaCollection();
		/// <summary>
		/// These stay null unless a wamsHelp section sets them.
		/// </summary>
		private string helpFile=null;
		private string treeHelp=null;
		private string toolsHelp=null;
		#endregion

      #region Callback handler
      /// <summary>
      /// Every event becomes an exception, including warnings, so schema reading, compiling or
      /// document validation stops at the first problem.
      /// </summary>
      private void ValidationCallback(object sender, ValidationEventArgs e)
		{
		   throw new SequenceLibraryException(e.Message);
		}
		#endregion
		
		#region Schema handling
		/// <summary>
		/// Trims the name and reads the whole file into memory. The file is closed before parsing,
		/// and the text is then handed to the TextReader overload.
		/// </summary>
		public void LoadSchema(string fileName)
		{
			if (fileName==null)	throw new ArgumentNullException("fileName");
			fileName=fileName.Trim();
			if (fileName.Length==0) throw new ArgumentException("File name blank", "fileName");
			if (!File.Exists(fileName)) throw new FileNotFoundException("Can't find file", fileName);

			string schema=null;
			StreamReader sr=null;
			try
			{
				sr = new StreamReader(fileName);
				schema = sr.ReadToEnd();
			}
			catch {throw;}
			finally
			{
				if (sr!=null) sr.Close();
			}
			// An empty file is rejected here rather than being passed to the schema parser.
			if (schema==null || schema.Length==0) throw new SequenceLibraryException("Failed to load schema");
			
			LoadSchema(new StringReader(schema));
		}
		
		public void LoadSchema(TextReader reader)
		{
			if (reader==null)	throw new ArgumentNullException("reader");
			// Reading and compiling both use the throwing callback, so a schema that fails either
			// step is never added and m_schemas holds only compiled schemas.
			XmlSchema sc = XmlSchema.Read(reader, new ValidationEventHandler(ValidationCallback));
			sc.Compile(new ValidationEventHandler(ValidationCallback));
			m_schemas.Add(sc);
		}
		#endregion
		
		#region Library loader
		/// <summary>
		/// Opens the file read-only and closes it in the finally block even when parsing throws.
		/// The stream overload does all the work.
		/// </summary>
		public Hashtable LoadLibrary(string fileName)
		{
			if (fileName==null) throw new ArgumentNullException("fileName");
			fileName=fileName.Trim();
			if (fileName.Length==0) throw new ArgumentException("File name blank", "fileName");
			if (!File.Exists(fileName)) throw new FileNotFoundException("Can't find file", fileName);

			FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try {return LoadLibrary(file);}
			finally{file.Close();}
		}
		
		/// <summary>
		/// Builds a fresh table per call, so loading twice yields independent tables. The shared
		/// label, help and schema fields carry over between calls.
		/// </summary>
		public Hashtable LoadLibrary(Stream stream)
		{
			if (stream==null) throw new ArgumentNullException("stream");
			Hashtable testList = new Hashtable();

			XmlTextReader txtReader = new XmlTextReader(stream);
			// Without whitespace nodes, the parse loops only ever meet elements, text and end
			// elements.
			txtReader.WhitespaceHandling = WhitespaceHandling.None;
			txtReader.XmlResolver = null;
			XmlValidatingReader reader = new XmlValidatingReader(txtReader);
			reader.XmlResolver = new XmlUrlResolver();	// under Mono a null resolver finds no schema
			reader.Schemas.Add(m_schemas);
			reader.ValidationType = ValidationType.Schema;
			reader.ValidationEventHandler += new ValidationEventHandler(ValidationCallback);
			while (reader.Read() && (reader.NodeType!=XmlNodeType.Element && reader.Name!="testLibrary"));
			// The loop above stops at the first element node, which in a well-formed document is
			// the root. Its version attribute must equal _version exactly, so a missing attribute
			// (null) also fails.
			if (reader.GetAttribute("version")!=_version) throw (new SequenceLibraryException("Library version not 1.0"));
			ParseHelpFile(reader);
			ParseDefaultNodes(reader);
			// The built-in items must exist before ParseSystemItems runs, because systemList
			// entries look up existing ids and fail when one is absent.
			testList.Add("ROOT", new RootLibItem(this, "ROOT", _version));
			testList.Add("SERVICE_MODEL", new ModelLibItem(this, "SERVICE_MODEL", _version));
			testList.Add("PARALLEL_SEQUENCE", new ParallelLibItem(this, "PARALLEL_SEQUENCE", _version));
			testList.Add("DEVICE_NODE", new DeviceLibItem(this, "DEVICE_NODE", _version));
			testList.Add("DEVICEFREE_NODE", new DeviceFreeLibItem(this, "DEVICEFREE_NODE", _version));
			ParseSystemItems(reader, testList);
			ParseInternalItems(reader, testList);
			ParseShellItems(reader, testList);
			while (!reader.EOF && (reader.NodeType!=XmlNodeType.EndElement || reader.Name!="testLibrary")) reader.Read();
			// Reaching EOF means the closing testLibrary tag was never seen after the shell list.
			if (reader.EOF) throw (new SequenceLibraryException("Missing end element testLibrary"));
			
			return testList;
		}
		
		/// <summary>
		/// Advances to the wamsHelp element and records its three known children, ignoring any
		/// others. It reads one node past the closing wamsHelp before returning, which leaves the
		/// reader where ParseDefaultNodes begins its search.
		/// </summary>
		private void ParseHelpFile(XmlValidatingReader reader)
		{
			while (true)
			{
				if (reader.NodeType==XmlNodeType.Element && reader.Name=="wamsHelp")
				{
					reader.Read();
					while (true)
					{
						switch(reader.NodeType)
						{
							case XmlNodeType.Element:
							switch (reader.Name)
							{
								case "helpFile":
								// The text is resolved against the executable's directory. For
								// example, "help.chm" becomes "<exe dir>\help.chm", while an
								// absolute path is kept as given by Path.Combine.
								helpFile=Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), reader.ReadString());
								break;
								
								case "treeHelpName":
								treeHelp=reader.ReadString();
								break;
								
								case "toolsHelpName":
								toolsHelp=reader.ReadString();
								break;
							}
							break;
							
							case XmlNodeType.EndElement:
							if (reader.Name=="wamsHelp")
							{
								reader.Read();
								return;
							}
							break;
						}
						reader.Read();
					}		
				}
				reader.Read();
			}	
		}

	   /// <summary>
	   /// Treats defaultNames as optional. If a systemList element comes first, it returns with the
	   /// reader still on that element, so ParseSystemItems finds it without moving.
	   /// </summary>
	   private void ParseDefaultNodes(XmlValidatingReader reader)
	   {
         bool found=false;
         while (!found)
         {
            if (reader.NodeType==XmlNodeType.Element)
            {
   	         switch (reader.Name)
   	         {
   	            case "defaultNames":
      	         found=true;	
                  break;
                  
                  case "systemList":
                  return;
               }	
            }
            reader.Read();
         }
         
         // Steps past the defaultNames start tag so the loop sees only its children.
         reader.Read();
			while (true)
			{
				switch(reader.NodeType)
				{
   	         case XmlNodeType.Element:
   	         // ParseDefaultNameNode returns on the entry's closing node tag, and the Read below
   	         // moves past it.
   	         ParseDefaultNameNode(reader);
            break;
            
            case XmlNodeType.EndElement:
            if (reader.Name=="defaultNames") return;
            break;
         }
         
         reader.Read();
			}
	   }
  
	   /// <summary>
	   /// Only five varName values are accepted; any other, including a missing attribute, ends at
	   /// the XmlException below. The label starts as the varName and the tooltip as empty. For
	   /// example, a WaitTime entry with only a toolTip child sets waitLabel to "WaitTime".
	   /// </summary>
	   private void ParseDefaultNameNode(XmlValidatingReader reader)
	   {
	      string varName=reader.GetAttribute("varName");
	      string label=null;
	      string toolTip="";
	      switch (varName)
	      {
	         case "name":
	         case "active":
	         case "RunTimes":
            case "WaitTime":
            case "RepeatDelay":
            label=varName;
            reader.Read();
			   while (true)
			   {
				   switch(reader.NodeType)
				   {
				      case XmlNodeType.Element:
   	            switch (reader.Name)
   	            {
   	               case "label":
   	               label=reader.ReadString();
                  break;
                  
                  case "toolTip":
                  toolTip=reader.ReadString();
                  break;
               }
               break;
               
               case XmlNodeType.EndElement:
               // The closing node tag commits the collected pair to the field pair chosen by
               // varName.
               if (reader.Name=="node")
               {
		            switch (varName)
		            {
		               case "name":
			            nameLabel=label;
			            nameTooltip=toolTip;
			            return;

		               case "active":
			            activeLabel=label;
			            activeTooltip=toolTip;
			            return;

		               case "RunTimes":
			            runTimesLabel=label;
			            runTimesTooltip=toolTip;
			            return;

                     case "WaitTime":
			            waitLabel=label;
			            waitTooltip=toolTip;
			            return;

			            case "RepeatDelay":
			            repeatDelayLabel=label;
			            repeatDelayTooltip=toolTip;
			            return;
			         }
               return;
            }
            break;
				}
				reader.Read();
			   }
			}
         // Reached only for a varName outside the five handled cases, and it throws XmlException
         // rather than SequenceLibraryException.
         throw new XmlException("Illegal default name entry " + varName);	         
	   }

		/// <summary>
		/// Skips forward to the list's start tag before parsing. The three list parsers run in the
		/// order system, internal, shell, which the document must follow.
		/// </summary>
		private void ParseSystemItems(XmlValidatingReader reader, Hashtable testList)
		{
			while (reader.NodeType!=XmlNodeType.Element || reader.Name!="systemList") reader.Read();
			ParseTestContent(reader, testList, LibItem.TestExeMode.System, "systemList");
		}
		
		private void ParseInternalItems(XmlValidatingReader reader, Hashtable testList)
		{
			while (reader.NodeType!=XmlNodeType.Element || reader.Name!="internalList") reader.Read();
			ParseTestContent(reader, testList, LibItem.TestExeMode.Internal, "internalList");
		}

		private void ParseShellItems(XmlValidatingReader reader, Hashtable testList)
		{
			while (reader.NodeType!=XmlNodeType.Element || reader.Name!="shellList") reader.Read();
			ParseTestContent(reader, testList, LibItem.TestExeMode.External, "shellList");
		}
		
		/// <summary>
		/// Every child of the list must be a node element. In System mode the id must already be in
		/// the table, and only the existing built-in item's help name and contents are updated. In
		/// the other modes a new UserLibItem is created: an id already present in the shared table
		/// from any list is rejected, connectRequired is mandatory, and the item is added only
		/// after ParseNode completes.
		/// </summary>
		private void ParseTestContent(XmlValidatingReader reader, Hashtable testList, LibItem.TestExeMode mode, string endElement)
		{
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					if (reader.Name!="node") throw new SequenceLibraryException("Expected node element");
					string id=reader.GetAttribute("id");
					string version;
					LibItem item;
	            string helpName=reader.GetAttribute("helpName");
	            
					if (mode==LibItem.TestExeMode.System)
					{
						version=null;
						// The Hashtable indexer yields null for an unknown id, which is reported
						// as a missing system node.
						item = (LibItem)testList[id];
						if (item==null) throw new SequenceLibraryException("System node " + id + " doesn't exist");
						item.HelpName=helpName;
						ParseNode(reader, item);
					}
					else
					{
						version=reader.GetAttribute("version");
						if (testList[id]!=null) throw new SequenceLibraryException("Node " + id + " already exists");
						string connectRequired=reader.GetAttribute("connectRequired");
						if (connectRequired==null) throw new SequenceLibraryException("Tests require a 'connectRequired' attribute");
						item = new UserLibItem(this, id, version, mode);
						// A value other than the three listed leaves ConnectionRequirement
						// unassigned here.
						switch (connectRequired)
						{
							case "required":
								item.ConnectionRequirement=ConnectRequirements.Required;
								break;

							case "disallowed":
								item.ConnectionRequirement=ConnectRequirements.Disallowed;
								break;

							case "dontCare":
								item.ConnectionRequirement=ConnectRequirements.DontCare;
								break;
							}
						item.HelpName=helpName;
						// bool.Parse accepts "true" or "false" in any letter case and throws when
						// the attribute is absent or holds anything else.
						item.ParallelAllowed=bool.Parse(reader.GetAttribute("parallel"));
						ParseNode(reader, item);
						testList.Add(id, item);
					}
					break;

					case XmlNodeType.EndElement:
					if (reader.Name==endElement) return;
					break;
				}
				reader.Read();
			}
		}
		
		/// <summary>
		/// Dispatches each known child of a node and ignores unknown element names. The sub-parsers
		/// return on their own closing tag, so the Read below moves past it and only the node's own
		/// end tag ends this loop.
		/// </summary>
		private void ParseNode(XmlValidatingReader reader, LibItem item)
		{
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "tooltip":
						item.ToolTip=reader.ReadString();
						break;

						case "icon":
						item.IconFileName=reader.ReadString();
						break;
						
						case "variables":
						ParseVariables(reader, item);
						break;
						
						case "commandLine":
						ParseCommandLine(reader, item);
						break;
						
						case "commandFile":
						ParseCommandFile(reader, item);
						break;
						
						case "exportFormat":
						ParseExportInfo(reader, item);
						break;
					}
					break;

					case XmlNodeType.EndElement:
					if (reader.Name=="node") return;
					break;
				}
				reader.Read();
			}
		}
		
		private void ParseVariables(XmlValidatingReader reader, LibItem item)
		{
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "category":
						// Categories are kept only for External (shell) items; for system and
						// internal items the element is passed over.
						if (item.ExeMode!=LibItem.TestExeMode.External) break;
						item.AddCategory(reader.ReadString());
						break;
						
						case "variable":
						ParseVariableEntry(reader, item);
						break;
					}
					break;

					case XmlNodeType.EndElement:
					if (reader.Name=="variables") return;
					break;
				}
				reader.Read();
			}
		}

		/// <summary>
		/// Static map from a variable's type attribute to the case numbers in the switch below. It
		/// is built on first use and shared by all instances. For example, "password" maps to 3,
		/// giving a Password string property; ipAddress and url map to plain String properties.
		/// </summary>
		private static Hashtable decodeTypeDictionary=null;
		private void ParseVariableEntry(XmlValidatingReader reader, LibItem item)
		{
		   if (decodeTypeDictionary==null)
		   {
			   Hashtable dic = new Hashtable(20, .5F);
			   dic.Add("string", 0);
			   dic.Add("ipAddress", 1);
			   dic.Add("url", 2);
			   dic.Add("password", 3);
			   dic.Add("integer", 4);
			   dic.Add("float", 5);
			   dic.Add("bool", 6);
			   dic.Add("enum", 7);
			   dic.Add("enumString", 8);
			   decodeTypeDictionary=dic;
			}
		   
         string varName=reader.GetAttribute("varName");
         PropEditBase prop=null;				
			ArrayList textStrings=null;
			ArrayList valStrings=null;
			int enumVal=0;
			bool valAsText=false;
         
         // Shell items create their properties here. RunTimes and WaitTime are special: they are
         // added as integer properties with fixed arguments and the library-wide labels and
         // tooltips, and their child elements are skipped.
         if (item.ExeMode==LibItem.TestExeMode.External)
         {
				bool special=false;
         	switch (varName)
         	{
	         	case "RunTimes":
	         	item.AddIntegerProperty("RunTimes", RunTimesLabel, RunTimesTooltip, 1, 1, int.MaxValue, true, false, 0);
					special=true;
					break;
					
	         	case "WaitTime":
	         	item.AddIntegerProperty("WaitTime", WaitLabel, WaitTooltip, 0, 0, int.MaxValue - 1, false, false, 0);
					special=true;
					break;
				}
					
	         if (special)
				{
					reader.Read();
					while(reader.NodeType!=XmlNodeType.EndElement || reader.Name!="variable") reader.Read();
					return;
				}
				
				string dataType=reader.GetAttribute("type");
				object typeCode=(dataType==null) ? null : decodeTypeDictionary[dataType];
				// A missing or unlisted type maps to -1 and reaches the default case, which
				// throws.
				switch (typeCode==null ? -1 : (int)typeCode)
				{
				   case 0:
					case 1:
					case 2:
					prop=item.AddStringProperty(varName, ValidPropDataTypes.String);
					break;

					case 3:
					prop=item.AddStringProperty(varName, ValidPropDataTypes.Password);
					break;

					case 4:
					prop=item.AddIntegerProperty(varName);
					break;

					case 5:
					prop=item.AddFloatProperty(varName);
					break;

					case 6:
					prop=item.AddBoolProperty(varName);
					break;

					case 7:
					// enumBase is required for enum and is the number given to the first entry.
					// int.Parse throws when the attribute is absent.
					enumVal=int.Parse(reader.GetAttribute("enumBase"));
					prop=item.AddEnumProperty(varName);
					textStrings=new ArrayList();
					valStrings=new ArrayList();
					break;

					case 8:
					enumVal=int.Parse(reader.GetAttribute("enumBase"));
					prop=item.AddEnumProperty(varName);
					valAsText=true;
					textStrings=new ArrayList();
					valStrings=new ArrayList();
					break;
						
					default:
					throw (new SequenceLibraryException("Data type " + reader.GetAttribute("type") + " not supported"));
				}
		   }
		   else
		   {
   	      // System and internal items may only adjust a property that already exists among their
   	      // defaults; an unknown varName throws.
   	      prop=item.DefaultProperties[varName];
   	      if (prop==null) throw(new SequenceLibraryException("Variable " + varName + " doesn't exist"));
		   }
		   
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "label":
						prop.Label=reader.ReadString();
						break;

						case "toolTip":
						prop.ToolTip=reader.ReadString();
						break;

						case "defaultValue":
						// Bool defaults compare against "true" exactly, so "True" or "1" gives
						// false. Float values parse with the invariant culture, so "2.5" means the
						// same under any locale.
						switch (prop.DataType)
						{
							case ValidPropDataTypes.Bool:
							prop.Value=(reader.ReadString()=="true");
							break;

							case ValidPropDataTypes.String:
							case ValidPropDataTypes.IpAddress:
							case ValidPropDataTypes.Url:
							case ValidPropDataTypes.Password:
							prop.Value=reader.ReadString();
							break;

							case ValidPropDataTypes.Integer:
							(prop as PropIntegerItem).DefaultValue=int.Parse(reader.ReadString());
							break;

							case ValidPropDataTypes.Float:
							(prop as PropFloatItem).DefaultValue=double.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;

							case ValidPropDataTypes.Enum:
							// Options gathered so far are assigned before the default is set so
							// the value can be matched. Clearing textStrings keeps the closing tag
							// from assigning again, and any enum entries after defaultValue are
							// read and discarded.
							if (textStrings!=null)
							{
								(prop as PropEnumItem).Assign((string[])textStrings.ToArray(typeof(string)), (string[])valStrings.ToArray(typeof(string)));
								textStrings=null;
							}
							(prop as PropEnumItem).SetValue(reader.ReadString(), false);
							break;
						}
						break;

						case "minValue":
						switch (prop.DataType)
						{
							case ValidPropDataTypes.Integer:
							(prop as PropIntegerItem).MinValue=int.Parse(reader.ReadString());
							break;

							case ValidPropDataTypes.Float:
							(prop as PropFloatItem).MinValue=float.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						}
						break;
						
						case "maxValue":
						switch (prop.DataType)
						{
							case ValidPropDataTypes.Integer:
							(prop as PropIntegerItem).MaxValue=int.Parse(reader.ReadString());
							break;

							case ValidPropDataTypes.Float:
							(prop as PropFloatItem).MaxValue=float.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
							break;
						}
						break;
						
						case "digits":
						if (prop.DataType==ValidPropDataTypes.Float) (prop as PropFloatItem).Precision=int.Parse(reader.ReadString());
						break;

						case "allowInfinite":
						if (prop.DataType==ValidPropDataTypes.Integer) 
							(prop as PropIntegerItem).AllowInfinite=(reader.ReadString()=="true");
						else reader.ReadString();
						break;

						case "allowDefault":
						switch (prop.DataType)
						{
							case ValidPropDataTypes.Integer:
							(prop as PropIntegerItem).AllowDefault=(reader.ReadString()=="true");
							break;

							case ValidPropDataTypes.Float:
							(prop as PropFloatItem).AllowDefault=(reader.ReadString()=="true");
							break;

							default:
							reader.ReadString();
							break;
						}
						break;
						
						case "enum":
						// Entries are numbered upward from enumBase unless valAsText is set. For
						// example, enumBase 3 with entries "Low" and "High" gives values "3" and
						// "4"; under enumString the values are "Low" and "High".
						if (textStrings==null) 
							reader.ReadString();
						else
						{
							string line=reader.ReadString();
							textStrings.Add(line);
							if (valAsText) valStrings.Add(line);
							else
							{
								valStrings.Add(enumVal.ToString());
								enumVal++;
							}
						}
						break;
					}
					break;

					case XmlNodeType.EndElement:
					if (reader.Name=="variable")
					{
						// Assigns the collected options when no defaultValue element already did.
						if (textStrings!=null) (prop as PropEnumItem).Assign((string[])textStrings.ToArray(typeof(string)), (string[])valStrings.ToArray(typeof(string)));
						return;
					}
					break;
				}
				reader.Read();
			}
		}
		
		/// <summary>
		/// Builds a new CommandLine for the item, replacing any earlier one. Arguments are stored
		/// only when at least one commandArg appeared.
		/// </summary>
		private void ParseCommandLine(XmlValidatingReader reader, LibItem item)
		{
			CommandLine cmd=new CommandLine(item.Id);
			ArrayList clp = new ArrayList();
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "exeFile":
						cmd.Executable=reader.ReadString();
						break;
						
						case "commandArg":
						clp.Add(reader.ReadString());
						break;
					}
					break;
					
					case XmlNodeType.EndElement:
					if(reader.Name=="commandLine")
					{
						if(clp.Count>0) cmd.CommandArgs=(string[])clp.ToArray(typeof(string));
						(item as UserLibItem).CommandLine=cmd;
						return;
					}
					break;
				}
				reader.Read();
			}
		}
		
		/// <summary>
		/// Extends the CommandLine that ParseCommandLine attached, so commandLine must come before
		/// commandFile within the same node. Each argument list is stored only when non-empty.
		/// </summary>
		private void ParseCommandFile(XmlValidatingReader reader, LibItem item)
		{
			CommandLine cmd=(item as UserLibItem).CommandLine;
			ArrayList clp= new ArrayList();
			ArrayList cnl=new ArrayList();
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "fileName":
						cmd.CommandFileName=reader.ReadString();
						break;
						
						case "nlParm":
						cnl.Add(reader.ReadString());
						break;
						
						case "pipeParm":
						clp.Add(reader.ReadString());
						break;
					}
					break;
					
					case XmlNodeType.EndElement:
					if(reader.Name=="commandFile")
					{
						if(cnl.Count>0) cmd.CommandFileArgs=(string[])cnl.ToArray(typeof(string));
						if(clp.Count>0) cmd.CommandFilePipedArguments=(string[])clp.ToArray(typeof(string));
						return;
					}
					break;
				}
				reader.Read();
			}
		}
		
		/// <summary>
		/// Every column must carry integer decimals and scale attributes, even though only the
		/// number format uses them. Columns with an unlisted format are dropped, and the item's
		/// export formats are set only when at least one column was kept.
		/// </summary>
		private void ParseExportInfo(XmlValidatingReader reader, LibItem item)
		{
			ArrayList exportList = new ArrayList();
			reader.Read();
			while(true)
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
					switch (reader.Name)
					{
						case "column":
						string colName=reader.GetAttribute("name");
						string format=reader.GetAttribute("format");
						int decimals=int.Parse(reader.GetAttribute("decimals"));
						int scale=int.Parse(reader.GetAttribute("scale"));
						switch (format)
						{
							case "string":
							exportList.Add(new DsaExportItem(colName, DsaExportItem.FormatTypes.String));
							break;
							
							case "number":
							exportList.Add(new DsaExportItem(colName, DsaExportItem.FormatTypes.Number, decimals, scale));
							break;
							
							case "date":
							exportList.Add(new DsaExportItem(colName, DsaExportItem.FormatTypes.Date));
							break;
							
							case "time":
							exportList.Add(new DsaExportItem(colName, DsaExportItem.FormatTypes.Time));
							break;
						}
						break;
					}
					break;
					
					case XmlNodeType.EndElement:
					if(reader.Name=="exportFormat")
					{
						if(exportList.Count>0) item.DsaExportFormats=new DsaExportCollection(item.Id, (DsaExportItem[])exportList.ToArray(typeof(DsaExportItem)));
						return;
					}
					break;
				}
				reader.Read();
			}
		}
		#endregion
		
		#region Property access
		/// <summary>
		/// Read-only internal access to the help settings and the default labels and tooltips as
		/// left by the most recent load.
		/// </summary>
		internal string HelpFile {get{return helpFile;}}
		internal string HelpTreeControl{get{return treeHelp;}}
		internal string HelpTools{get{return toolsHelp;}}
      internal string NameLabel{get{return nameLabel;}}
      internal string NameTooltip{get{return nameTooltip;}}
   	internal string ActiveLabel{get{return activeLabel;}}
   	internal string ActiveTooltip{get{return activeTooltip;}}
   	internal string WaitLabel{get{return waitLabel;}}
   	internal string WaitTooltip{get{return waitTooltip;}}
   	internal string RunTimesLabel{get{return runTimesLabel;}}
   	internal string RunTimesTooltip{get{return runTimesTooltip;}}
   	internal string RepeatDelayLabel{get{return repeatDelayLabel;}}
   	internal string RepeatDelayTooltip{get{return repeatDelayTooltip;}}
		#endregion
	}
}
