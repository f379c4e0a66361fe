/*
 * Defines a model node in the sequence tree that holds device nodes and device-container parallel
 * nodes, and starts an exporter when recording begins. Both constructors subscribe to
 * SessionState.SessionStateChanged. On each event the handler first checks that the node is still
 * a direct child of the active sequence's root and unsubscribes if it is not. While attached,
 * entering the Recording state with the node checked, FH_Export on and a non-empty FH_Host reads
 * connection settings from its properties, sets the shared export prefix, starts FTP export and
 * stores the new object on Core.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

using Welvitor.Controls;
using Welvitor.SequenceLib;

namespace Welvitor.SequenceEdit
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ModelNode : TestItem
	{
		private const string DEFAULT_NODE_NAME = "Service Model";

		public ModelNode():base()
		{
			SessionState.SessionStateChanged += new SessionStateEventHandler(SessionState_SessionStateChanged);
		}

		internal ModelNode(SequenceTest parent, LibItem libEntry, bool active) : base(parent, libEntry, active)
		{
			this.Text = DEFAULT_NODE_NAME;
			this.CanDelete = true;
			this.Editable  = true;
			this.HasProperties = true;

			SessionState.SessionStateChanged += new SessionStateEventHandler(SessionState_SessionStateChanged);
		}

		private void SessionState_SessionStateChanged(SessionStateEventArgs e)
		{
			// a model deleted from the sequence, or left in a closed one, lets go
			if(Core.ActiveSequence == null || this.Parent != Core.ActiveSequence.Root)
			{
				// Removing a freshly created delegate works because delegates with the same target
				// and method compare equal, so this detaches the handler added in the constructor.
				SessionState.SessionStateChanged -= new SessionStateEventHandler(SessionState_SessionStateChanged);
				return;
			}

			if(e.State != SessionStates.Recording)
				return;

			if(this.Checked == false)
				return;


			if(((bool)PropertyList["FH_Export"].Value) == false)
				return;
			
			string local_IP       = (string)PropertyList["LAN_IP_Address"].Value;
			string firehunter_IP  = (string)PropertyList["FH_Host"].Value;
			if(firehunter_IP.Length == 0)
				return;
			
			string username       = (string)PropertyList["FH_Username"].Value;
			string password       = (string)PropertyList["FH_Password"].Value;
			string directory      = (string)PropertyList["FH_Directory"].Value; 
			string prefix         = (string)PropertyList["FH_Export_Prefix"].Value;

			Welvitor.DataBase.Firehunter fh = null;
			try
			{
				fh = new Welvitor.DataBase.Firehunter();
				// The prefix is a shared static setting, so it is set before the export starts,
				// and it also changes what the prefix dialog shows.
				Welvitor.Configuration.Export.Prefix   =  prefix;
				fh.StartFtpExporter(firehunter_IP, directory, username, password, local_IP);
			     
			}
			catch(Exception)
			{
				// On any failure the user is told, and Core keeps whatever exporter object it
				// already held.
				MessageBox.Show("Could not access firehunter service");
				fh = null;
			}			
			
			if(fh != null)
			{
				Core.Firehunter = fh;
			}
			
		}

		public override ContextMenu ActiveContextMenu()
		{
			ContextMenu menu = new ContextMenu();

			menu.MenuItems.Add("Add");
			MenuItem.MenuItemCollection menuItemList = menu.MenuItems[0].MenuItems;
            menuItemList.Add(TestParent.CreateMenuItem("DEVICE_NODE", true));
			menuItemList.Add(TestParent.CreateMenuItem("DEVICEFREE_NODE", true));
			menuItemList.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", true));
			
			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Insert");
			menuItemList = menu.MenuItems[2].MenuItems;
			menuItemList.Add(TestParent.CreateMenuItem("SERVICE_MODEL", false));

			menu.MenuItems.Add("-");
			menu.MenuItems.Add(this.GetActiveMenuItem());
			return menu;
		}

		public override MoveNodeBits CanMoveNode(TreeControlNode source)
		{
			if(source is ModelNode)
			{
				return MoveNodeBits.Sibling;
			}
			else if(source is DeviceNode || source is DeviceFreeNode)
			{
                return MoveNodeBits.Child;
			}
			else if(source is ParallelNode)
			{
				ParallelNode node = source as ParallelNode;
				if(node.Nodes.Count == 0)
					node.IsDeviceContainer = true;
				
				if(node.IsDeviceContainer) 
					return MoveNodeBits.Child;
			}

			return MoveNodeBits.NoMove;
		}
	}
}
