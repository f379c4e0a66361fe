/*
 * Defines the fixed top node of the sequence tree: it cannot be deleted or edited, has no
 * properties and offers no clipboard actions. Its menu offers only adding a model, and only model
 * nodes may be dropped on it, always as children.
 */
using System.Windows.Forms;

using Microsoft.Win32;


using Welvitor.SequenceLib;
using Welvitor.Controls;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// RootNode
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class RootNode : TestItem
	{
		private const string DEFAULT_NODE_NAME = "WAMS Sequence";

		public RootNode():base()
		{
		}

		internal RootNode(SequenceTest parent, LibItem libEntry, bool active) : base(parent, libEntry, active)
		{
			this.Text = DEFAULT_NODE_NAME;
			this.CanDelete = false;
			this.Editable = false;
			this.HasProperties = false;
			this.RadioNode = true;
		}

		public override ContextMenu ActiveContextMenu()
		{
			ContextMenu menu = new ContextMenu();
			
			menu.MenuItems.Add(TestParent.CreateMenuItem("SERVICE_MODEL", true));
			// Prefixes the created item's text with Add, since here it sits at the top level
			// rather than under an Add submenu.
			menu.MenuItems[0].Text = "Add " + menu.MenuItems[0].Text;
			
			menu.MenuItems.Add("-");
			menu.MenuItems.Add(this.GetActiveMenuItem());
			return menu;
		}

		public override MoveNodeBits CanMoveNode(TreeControlNode source)
		{
			if(source is ModelNode)
			{
				return MoveNodeBits.Child;
			}
			return MoveNodeBits.NoMove;
		}

		public override ClipboardBits ClipboardActions ()
		{
			return ClipboardBits.None;
		}
	}
}
