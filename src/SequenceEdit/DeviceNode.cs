/*
 * Defines a device node in the sequence tree whose Interface choice list follows its DialupAdapter
 * flag, along with its context menu and drag-and-drop rules. After creation and whenever
 * DialupAdapter changes, SetAdapterList refills Interface from the active probe's dial-up or
 * network adapter list. A change to Interface is recorded under whichever adapter kind is
 * selected. Menus and move rules match DeviceFreeNode.
 */
using System.Windows.Forms;

using Microsoft.Win32;


using Welvitor.SequenceLib;
using Welvitor.Controls;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// DeviceNode
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DeviceNode : TestItem
	{
		private const string DEFAULT_NODE_NAME = "Device Node";

		/// <summary>
		/// Hold the last Interface names chosen while DialupAdapter was true and false
		/// respectively; both start as null.
		/// </summary>
		string lastDialup = null;
		string lastNic = null;

		public DeviceNode():base()
		{
		}

		internal DeviceNode(SequenceTest parent, LibItem libEntry, bool active) : base(parent, libEntry, active)
		{
			this.Text = DEFAULT_NODE_NAME;
			this.CanDelete = true;
			this.Editable  = true;
			this.HasProperties = true;
		}

		internal override void AfterCreate()
		{
			SetAdapterList();
		}

		/// <summary>
		/// Handles DialupAdapter and Interface here without passing them to the base handler; every
		/// other variable goes to the base.
		/// </summary>
		protected override void PropertyChangedEvent(object sender, PropDataCollection.VariableChangedEventArgs e)
		{
			switch(e.Data.Variable)
			{
			case "DialupAdapter":
				SetAdapterList();
				break;
			case "Interface":
				PropBoolItem dlg = (PropBoolItem)this.PropertyList["DialupAdapter"];
				if(dlg == null)
					break;

				PropEnumItem iface = (PropEnumItem)e.Data;

				// For example, picking an entry while DialupAdapter is true stores its name in
				// lastDialup and leaves lastNic unchanged.
				if(dlg.GetValue)
					lastDialup = iface.CurrentName;
				else
					lastNic = iface.CurrentName;
				
				break;
			default:
				base.PropertyChangedEvent(sender, e);
				break;
			}
		}

		/// <summary>
		/// Returns without change if either property is absent, so a node whose property list lacks
		/// them keeps its current choices.
		/// </summary>
		private void SetAdapterList()
		{
			PropBoolItem dlg = (PropBoolItem)this.PropertyList["DialupAdapter"];
			if(dlg == null)
				return;

			PropEnumItem iface = (PropEnumItem)this.PropertyList["Interface"];
			if(iface == null)
				return;

			string [] list = dlg.GetValue ? Core.ActiveProbe.DialupList : Core.ActiveProbe.NicList;
			iface.Assign(list, list);
		}

		public override ContextMenu ActiveContextMenu()
		{
			ContextMenu menu = new ContextMenu();

			menu.MenuItems.Add("Add");
			MenuItem.MenuItemCollection menuItemList = menu.MenuItems[0].MenuItems;
			menuItemList.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", true));
			menuItemList.Add("-");
			TestParent.AppendUserMenuList(menuItemList, true, false);
			
			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Insert");
			menuItemList = menu.MenuItems[2].MenuItems;
			menuItemList.Add(TestParent.CreateMenuItem("DEVICE_NODE", false));
			menuItemList.Add(TestParent.CreateMenuItem("DEVICEFREE_NODE", false));
			menuItemList.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", false));

			menu.MenuItems.Add("-");
			menu.MenuItems.Add(this.GetActiveMenuItem());
			return menu;
		}

		public override MoveNodeBits CanMoveNode(TreeControlNode source)
		{

			if(source is ParallelNode)
			{
				ParallelNode node = source as ParallelNode;
				// Marks an empty parallel node as a device container before the check, so it is
				// placed as a sibling rather than a child.
				if(node.Nodes.Count == 0)
					node.IsDeviceContainer = true;
				
				if(!node.IsDeviceContainer)
					return MoveNodeBits.Child;
				else
					return MoveNodeBits.Sibling;
			}
			else if(source is DeviceNode || source is DeviceFreeNode)
			{
				return MoveNodeBits.Sibling;
			}
			else if(source is UserTestNode)
			{
				return MoveNodeBits.Child;
			}
			return MoveNodeBits.NoMove;
		}

	}
}
