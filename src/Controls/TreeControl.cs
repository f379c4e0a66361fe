/*
 * Extends the WinForms TreeView so that each TreeControlNode decides what may be done to it. The
 * control asks the node for its context menu, clipboard actions, edit and delete flags and move
 * rules, and after acting it calls the node's hooks: OnSelected, OnChecked and OnLabelChanged.
 * Drag and drop, keyboard shortcuts and the context menu all lead to the same methods: MoveRule,
 * MoveNode, CutNode, CopyNode, PasteNode and DeleteNode. These share the kept clipboard node and
 * report changes through OnDirty. While freeze is set, check changes, label edits, drags, context
 * menus and clipboard actions are all refused. ownCheck marks check changes the control makes
 * itself.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Welvitor.Controls
{
	/// <summary>
	/// The sequence tree: selection, context menus, check boxes, label edit,
	/// drag and drop and the clipboard, each ruled by the nodes themselves
	/// </summary>
	public class TreeControl : TreeView
	{
		public delegate void NodeSelectedHandler(object sender, TreeViewEventArgs e);

		/// <summary>
		/// Carries the double-clicked node to PropertyOpen listeners; it is raised only for nodes
		/// whose HasProperties is true.
		/// </summary>
		public class PropertyPanelEventArgs : EventArgs
		{
			private TreeControlNode node;

			public PropertyPanelEventArgs(TreeControlNode node)
			{
				this.node = node;
			}

			public TreeControlNode Node
			{
				get { return node; }
			}
		}

		public delegate void PropertyPanelHandler(object sender, PropertyPanelEventArgs e);

		/// <summary>
		/// Raised after every selection, after the node's own OnSelected hook has run; plain
		/// TreeNode items reach only the listeners.
		/// </summary>
		public event NodeSelectedHandler NodeSelected;
		public event PropertyPanelHandler PropertyOpen;
		/// <summary>
		/// Raised after a move, paste, cut or delete changes the tree; label edits and check
		/// changes do not raise it.
		/// </summary>
		public event EventHandler OnDirty;

		private bool allowDrag = false;
		private bool editable = false;
		private bool showIcons = true;
		private bool uniqueLabel = false;
		private bool freeze = false;
		private ImageList images = null;
		/// <summary>
		/// Cut keeps the removed node itself and copy keeps a clone; paste inserts yet another
		/// clone, so one kept node can be pasted many times.
		/// </summary>
		private TreeControlNode kept = null;		// what cut or copy keeps
		/// <summary>
		/// Set only for the span of DoDragDrop in OnItemDrag, so drags coming from outside this
		/// control find it null and MoveRule refuses them.
		/// </summary>
		private TreeControlNode dragged = null;		// the node being dragged
		/// <summary>
		/// True while the control sets Checked itself, so OnBeforeCheck lets the change through
		/// under freeze and OnAfterCheck skips the node hooks and the radio logic.
		/// </summary>
		private bool ownCheck = false;				// a check change made here

		public TreeControl()
		{
			// Keeps the selected node highlighted when focus leaves the view.
			HideSelection = false;
		}

		public bool AllowDrag
		{
			get { return allowDrag; }
			set { allowDrag = value; }
		}

		public bool Editable
		{
			get { return editable; }
			set
			{
				editable = value;
				// Editable also drives the base LabelEdit, so label editing starts only when it is
				// enabled; OnBeforeLabelEdit still checks the node as well.
				LabelEdit = value;
			}
		}

		public bool ShowIcons
		{
			get { return showIcons; }
			set
			{
				showIcons = value;
				// Icons come from the list handed to AttachTree; before that call images is null,
				// so turning icons on shows none.
				ImageList = showIcons ? images : null;
			}
		}

		public bool UniqueLabel
		{
			get { return uniqueLabel; }
			set { uniqueLabel = value; }
		}

		/// <summary>
		/// Mono unchecks every node when the boxes go off: keep the states
		/// </summary>
		public new bool CheckBoxes
		{
			get { return base.CheckBoxes; }
			set
			{
				// Gathers every checked node in the whole tree before the base setter runs and
				// checks them again after it, so toggling the boxes leaves the check states as
				// they were.
				ArrayList checkedNodes = new ArrayList();
				FindChecked(Nodes, checkedNodes);
				// ownCheck stays set through the restore, so freeze does not cancel it, and
				// OnAfterCheck neither calls OnChecked nor unchecks radio siblings.
				ownCheck = true;
				base.CheckBoxes = value;
				foreach(TreeNode node in checkedNodes)
					node.Checked = true;
				ownCheck = false;
			}
		}

		/// <summary>
		/// Searches depth first, parent before children; the children of an unchecked node are
		/// searched too.
		/// </summary>
		private void FindChecked(TreeNodeCollection nodes, ArrayList checkedNodes)
		{
			foreach(TreeNode node in nodes)
			{
				if(node.Checked)
					checkedNodes.Add(node);
				FindChecked(node.Nodes, checkedNodes);
			}
		}

		public bool Freeze
		{
			get { return freeze; }
			set { freeze = value; }
		}

		/// <summary>
		/// Replaces whatever tree was shown with root, fully expanded; a null root leaves the view
		/// empty. The image list is kept so ShowIcons can switch it on and off later.
		/// </summary>
		public void AttachTree(TreeControlNode root, ImageList images)
		{
			this.images = images;
			SelectedNode = null;	// Mono keeps a removed node selected
			Nodes.Clear();
			ImageList = showIcons ? images : null;
			if(root != null)
			{
				Nodes.Add(root);
				root.ExpandAll();
			}
		}

		#region Selection and mouse
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			TreeControlNode node = e.Node as TreeControlNode;
			if(node != null)
				node.OnSelected();
			if(NodeSelected != null)
				NodeSelected(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();	// Mono gives no focus on a click when no Form holds the view
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Right click selects the node and shows its menu with the clipboard items
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Acts only on right clicks, and on none while frozen; the base handler still runs for
			// every click.
			if(e.Button != MouseButtons.Right || freeze)
				return;

			TreeControlNode node = GetNodeAt(e.X, e.Y) as TreeControlNode;
			if(node == null)
				return;

			// The clicked node is selected first because the menu's clipboard handlers act on
			// SelectedNode, not on the node that was clicked.
			SelectedNode = node;
			// A node without a menu gets no clipboard items either, since those items are appended
			// to the node's own menu.
			ContextMenu menu = node.ActiveContextMenu();
			if(menu == null)
				return;

			AppendClipboardItems(menu, node);
			menu.Show(this, new Point(e.X, e.Y));
		}

		protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
		{
			base.OnNodeMouseDoubleClick(e);
			TreeControlNode node = e.Node as TreeControlNode;
			// Opens the property panel only for nodes marked HasProperties, and only when a
			// listener is attached.
			if(node != null && node.HasProperties && PropertyOpen != null)
				PropertyOpen(this, new PropertyPanelEventArgs(node));
		}
		#endregion

		#region Check boxes
		protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
		{
			base.OnBeforeCheck(e);
			// User check changes are cancelled while frozen; changes the control makes itself
			// pass.
			if(freeze && !ownCheck)
				e.Cancel = true;
		}

		/// <summary>
		/// Tells the node, and unchecks its siblings under a radio node
		/// </summary>
		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			base.OnAfterCheck(e);
			TreeControlNode node = e.Node as TreeControlNode;
			// Check changes the control makes itself are not reported back to the node.
			if(ownCheck || node == null)
				return;

			node.OnChecked();
			TreeControlNode parent = node.Parent as TreeControlNode;
			// Only a check, not an uncheck, under a RadioNode parent clears the other children.
			// Example: with child A checked and child B unchecked, checking B unchecks A and calls
			// A.OnChecked, which leaves B the only one checked.
			if(!node.Checked || parent == null || !parent.RadioNode)
				return;

			// ownCheck keeps the siblings' unchecks from entering this method again.
			ownCheck = true;
			foreach(TreeNode item in parent.Nodes)
			{
				TreeControlNode sibling = item as TreeControlNode;
				if(sibling != null && sibling != node && sibling.Checked)
				{
					sibling.Checked = false;
					sibling.OnChecked();
				}
			}
			ownCheck = false;
		}
		#endregion

		#region Label edit
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnBeforeLabelEdit(e);
			TreeControlNode node = e.Node as TreeControlNode;
			// An edit starts only when the control and the node both allow it and the tree is not
			// frozen.
			if(!editable || freeze || node == null || !node.Editable)
				e.CancelEdit = true;
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
			if(e.Label == null)		// edit left unchanged
				return;

			// A refused label cancels the edit, so the TreeView keeps the old text.
			if(!RenameNode(e.Node as TreeControlNode, e.Label))
				e.CancelEdit = true;
		}

		/// <summary>
		/// Gives the node the label unless empty or, with UniqueLabel, a sibling's
		/// </summary>
		internal bool RenameNode(TreeControlNode node, string label)
		{
			// label is read here, so callers must pass a non-null label; OnAfterLabelEdit has
			// already returned on null.
			if(node == null || freeze || label.Length == 0)
				return false;

			// Compares exact, case-sensitive text with the nodes that share the parent, or with
			// the roots. Example: with siblings Ping and Scan, renaming Scan to Ping fails but
			// renaming it to ping succeeds.
			if(uniqueLabel)
			{
				foreach(TreeNode sibling in Siblings(node))
				{
					if(sibling != node && sibling.Text == label)
						return false;
				}
			}

			node.Text = label;		// TreeView sets it only after the edit
			node.OnLabelChanged(label);
			return true;
		}
		#endregion

		#region Drag and drop
		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			base.OnItemDrag(e);
			TreeControlNode node = e.Item as TreeControlNode;
			if(!allowDrag || freeze || node == null)
				return;

			// DoDragDrop blocks until the drag ends, and OnDragOver and OnDragDrop run inside it,
			// so dragged is valid only during that call.
			dragged = node;
			DoDragDrop(node, DragDropEffects.Move);
			dragged = null;
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			// The cursor effect comes from the same rule the drop uses; with no node under the
			// cursor the target is null and the move is refused.
			if(MoveRule(dragged, DropTarget(e)) == MoveNodeBits.NoMove)
				e.Effect = DragDropEffects.None;
			else
				e.Effect = DragDropEffects.Move;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			// MoveNode runs MoveRule again itself, so a drop where the cursor shows no move does
			// nothing.
			MoveNode(dragged, DropTarget(e));
		}

		private TreeControlNode DropTarget(DragEventArgs e)
		{
			// Drag coordinates are in screen space, so they are converted to client space before
			// the hit test.
			return GetNodeAt(PointToClient(new Point(e.X, e.Y))) as TreeControlNode;
		}

		/// <summary>
		/// How the target takes the source: Child, Sibling, MoveBefore or NoMove
		/// </summary>
		private MoveNodeBits MoveRule(TreeControlNode source, TreeControlNode target)
		{
			if(freeze || source == null || target == null)
				return MoveNodeBits.NoMove;

			// Never onto itself or its own descendant
			for(TreeNode node = target; node != null; node = node.Parent)
			{
				// Walking up from the target covers the target itself; without this check the
				// source would be inserted into its own subtree after being removed.
				if(node == source)
					return MoveNodeBits.NoMove;
			}

			// The target names what it accepts as bits, and the first match in the order Child,
			// Sibling, MoveBefore wins. Example: bits Sibling|MoveBefore (6) yield Sibling, so the
			// source goes after the target.
			MoveNodeBits bits = target.CanMoveNode(source);
			if((bits & MoveNodeBits.Child) != 0)
				return MoveNodeBits.Child;
			if((bits & MoveNodeBits.Sibling) != 0)
				return MoveNodeBits.Sibling;
			if((bits & MoveNodeBits.MoveBefore) != 0)
				return MoveNodeBits.MoveBefore;
			return MoveNodeBits.NoMove;
		}

		/// <summary>
		/// Moves the source by the target's rule and selects it
		/// </summary>
		internal bool MoveNode(TreeControlNode source, TreeControlNode target)
		{
			// A paste passes a fresh clone with no parent and no tree; a drag passes a node that
			// is already in the tree.
			MoveNodeBits rule = MoveRule(source, target);
			if(rule == MoveNodeBits.NoMove)
				return false;

			BeginUpdate();
			// An attached node must leave its old place before it can be added again; detached
			// clones skip Remove.
			if(source.Parent != null || source.TreeView != null)
				source.Remove();

			// Child appends at the end of the target's children, Sibling inserts right after the
			// target, and MoveBefore inserts right before it. target.Index is read after the
			// removal. Example: with roots A, B, C, moving A as a Sibling of C removes A, C's
			// index becomes 1, and A goes in at 2.
			if(rule == MoveNodeBits.Child)
			{
				target.Nodes.Add(source);
				target.Expand();
			}
			else if(rule == MoveNodeBits.Sibling)
				Siblings(target).Insert(target.Index + 1, source);
			else
				Siblings(target).Insert(target.Index, source);

			// The moved subtree is expanded fully, as AttachTree does for the root.
			source.ExpandAll();
			EndUpdate();
			// Selection follows the moved node, which also fires OnAfterSelect and the node's
			// OnSelected hook.
			SelectedNode = source;
			Dirty();
			return true;
		}

		private TreeNodeCollection Siblings(TreeNode node)
		{
			// Root nodes have no parent; their siblings are the control's own Nodes.
			if(node.Parent == null)
				return Nodes;
			return node.Parent.Nodes;
		}
		#endregion

		#region Clipboard
		/// <summary>
		/// Appends a separator and the clipboard items the node allows
		/// </summary>
		private void AppendClipboardItems(ContextMenu menu, TreeControlNode node)
		{
			// Cut and delete also need CanDelete, copy needs only its bit, and paste needs a kept
			// node that MoveRule lets go onto this node.
			bool cut = CanRemove(node, ClipboardBits.Cut);
			bool copy = (node.ClipboardActions() & ClipboardBits.Copy) != 0;
			bool delete = CanRemove(node, ClipboardBits.Delete);
			bool paste = kept != null && MoveRule(kept, node) != MoveNodeBits.NoMove;
			// No separator is added when no item would follow it.
			if(!cut && !copy && !delete && !paste)
				return;

			// A caption of "-" makes a separator item in a WinForms menu.
			menu.MenuItems.Add("-");
			if(cut)
				menu.MenuItems.Add("Cut", new EventHandler(CutClick));
			if(copy)
				menu.MenuItems.Add("Copy", new EventHandler(CopyClick));
			if(paste)
				menu.MenuItems.Add("Paste", new EventHandler(PasteClick));
			if(delete)
				menu.MenuItems.Add("Delete", new EventHandler(DeleteClick));
		}

		private void CutClick(object sender, EventArgs e)
		{
			// The menu handlers act on SelectedNode, which OnMouseUp set before the menu opened.
			CutNode(SelectedNode as TreeControlNode);
		}

		private void CopyClick(object sender, EventArgs e)
		{
			CopyNode(SelectedNode as TreeControlNode);
		}

		private void PasteClick(object sender, EventArgs e)
		{
			PasteNode(SelectedNode as TreeControlNode);
		}

		private void DeleteClick(object sender, EventArgs e)
		{
			DeleteNode(SelectedNode as TreeControlNode);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			TreeControlNode node = SelectedNode as TreeControlNode;
			// KeyData compares modifiers exactly, so combinations such as Ctrl+Shift+X do nothing
			// here.
			if(e.KeyData == (Keys.Control | Keys.X))
				CutNode(node);
			else if(e.KeyData == (Keys.Control | Keys.C))
				CopyNode(node);
			else if(e.KeyData == (Keys.Control | Keys.V))
				PasteNode(node);
			else if(e.KeyData == Keys.Delete)
				DeleteNode(node);
			else
				return;
			// Only the four shortcuts are marked handled; every other key returned above.
			e.Handled = true;
		}

		private bool CanRemove(TreeControlNode node, ClipboardBits bit)
		{
			// bit is Cut or Delete; both also need the node's CanDelete flag and an unfrozen tree.
			return node != null && !freeze && node.CanDelete && (node.ClipboardActions() & bit) != 0;
		}

		internal void CopyNode(TreeControlNode node)
		{
			if(node == null || freeze || (node.ClipboardActions() & ClipboardBits.Copy) == 0)
				return;
			// Copy keeps a clone taken at this moment, while cut keeps the node itself.
			kept = (TreeControlNode)node.Clone();
		}

		private void CutNode(TreeControlNode node)
		{
			if(!CanRemove(node, ClipboardBits.Cut))
				return;
			// The cut node leaves the tree and is kept as it is; paste inserts clones of it, never
			// the node itself.
			node.Remove();
			kept = node;
			Dirty();
		}

		private void DeleteNode(TreeControlNode node)
		{
			if(!CanRemove(node, ClipboardBits.Delete))
				return;
			node.Remove();
			Dirty();
		}

		/// <summary>
		/// Places a fresh clone of the kept node as a drop on the target would
		/// </summary>
		internal bool PasteNode(TreeControlNode target)
		{
			// The rule is checked against kept first, so a refused paste returns without cloning.
			if(kept == null || MoveRule(kept, target) == MoveNodeBits.NoMove)
				return false;
			// Each paste clones kept again, so repeated pastes insert separate nodes and kept
			// stays detached for the next paste.
			return MoveNode((TreeControlNode)kept.Clone(), target);
		}

		private void Dirty()
		{
			if(OnDirty != null)
				OnDirty(this, EventArgs.Empty);
		}
		#endregion
	}
}
