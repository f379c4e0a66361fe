/*
 * Defines a sequence-tree node that can be deleted and edited and has properties. It also tells
 * the tree which context menu to show and where a dragged node may land relative to it. Its menu
 * and move rules match those of DeviceNode, so the two kinds sit side by side as siblings.
 */
using System.Windows.Forms;

using Microsoft.Win32;


using Welvitor.SequenceLib;

using Welvitor.Controls;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// DeviceFreeNode
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DeviceFreeNode : TestItem
	{
		private const string DEFAULT_NODE_NAME = "Device Free Node";


		public DeviceFreeNode():base()
		{
		}

		/// <summary>
		/// Only this constructor sets the display text and the editing flags; the parameterless one
		/// leaves them to the base class.
		/// </summary>
		internal DeviceFreeNode(SequenceTest parent, LibItem libEntry, bool active) : base(parent, libEntry, active)
		{
			this.Text = DEFAULT_NODE_NAME;
			this.CanDelete = true;
			this.Editable  = true;
			this.HasProperties = true;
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
			// Index 2 is the Insert item because Add was added at 0 and a separator at 1; adding
			// entries before it would shift this index.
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
				// An empty parallel node is marked as a device container here, so dropping it on
				// this node places it as a sibling.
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
