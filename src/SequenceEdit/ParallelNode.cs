/*
 * Defines a parallel sequence node that works in one of two modes chosen by its IsDeviceContainer
 * flag: holding device nodes or holding user tests. The flag decides which entries its context
 * menu offers and which dragged nodes it accepts. It starts false and can be changed by the
 * CanMoveNode methods of this and other node types when an empty parallel node is dragged onto
 * them.
 */
using System.Windows.Forms;

using Microsoft.Win32;

using Welvitor.Controls;
using Welvitor.SequenceLib;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// Parallel Node
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ParallelNode : TestItem
	{
		// Internal Class Variables
		private const string DEFAULT_NODE_NAME = "Parallel Sequence";
		private bool isDeviceContainer = false;

		public ParallelNode() : base()
		{
		}

		internal ParallelNode(SequenceTest parent, LibItem libEntry, bool active) : base(parent, libEntry, active)
		{
			this.Text = DEFAULT_NODE_NAME;
			this.CanDelete = true;
			this.Editable = true;
			this.HasProperties = true;
		}

		public override ContextMenu ActiveContextMenu()
		{
			ContextMenu menu = new ContextMenu();

			menu.MenuItems.Add("Add");
			MenuItem.MenuItemCollection menuItemList = menu.MenuItems[0].MenuItems;
			// In device mode only the two device node kinds can be added; otherwise the user test
			// list is appended instead.
			if(isDeviceContainer)
			{
				menuItemList.Add(TestParent.CreateMenuItem("DEVICE_NODE", true));
				menuItemList.Add(TestParent.CreateMenuItem("DEVICEFREE_NODE", true));
			}
			else
			{
				TestParent.AppendUserMenuList(menuItemList, true, true);
			}

			menu.MenuItems.Add("-");
			menu.MenuItems.Add("Insert");
			menuItemList = menu.MenuItems[2].MenuItems;
			if(isDeviceContainer)
			{
				menuItemList.Add(TestParent.CreateMenuItem("DEVICE_NODE", false));
				menuItemList.Add(TestParent.CreateMenuItem("DEVICEFREE_NODE", false));
				menuItemList.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", false));
			}
			else
			{
				menuItemList.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", false));
				menuItemList.Add("-");
				TestParent.AppendUserMenuList(menuItemList, false, false);
			}

			menu.MenuItems.Add("-");
			menu.MenuItems.Add(this.GetActiveMenuItem());
			return menu;
		}

		public override MoveNodeBits CanMoveNode(TreeControlNode source)
		{
			if(isDeviceContainer)
			{
				if(source is DeviceNode || source is DeviceFreeNode)
				{
					return MoveNodeBits.Child;
				}
				if(source is ParallelNode)
				{
					ParallelNode node = source as ParallelNode;
					if(node.Nodes.Count == 0)
						node.IsDeviceContainer = true;
				
					if(node.IsDeviceContainer) 
						return MoveNodeBits.Sibling;
				}
			}
			else
			{
				if(source is UserTestNode)
				{
					// A user test whose library entry allows parallel running goes inside this
					// node; any other is placed beside it.
					if((source as UserTestNode).LibraryEntry.ParallelAllowed)
						return MoveNodeBits.Child;
					else
						return MoveNodeBits.Sibling;
				}
				else if(source is ParallelNode)
				{
					ParallelNode node = source as ParallelNode;
					// An empty parallel node dropped on a test-holding one is reset to test mode
					// so it can go beside it; a non-empty device container is refused.
					if(node.Nodes.Count == 0)
						node.IsDeviceContainer = false;
				
					if(!node.IsDeviceContainer)
						return MoveNodeBits.Sibling;
				}
			}

			return MoveNodeBits.NoMove;
		}

		public bool IsDeviceContainer
		{
			get {return isDeviceContainer;}
			set {isDeviceContainer = value;}
		}
	}
}
