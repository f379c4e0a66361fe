using System;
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

		public event NodeSelectedHandler NodeSelected;
		public event PropertyPanelHandler PropertyOpen;
		public event EventHandler OnDirty;

		private bool allowDrag = false;
		private bool editable = false;
		private bool showIcons = true;
		private bool uniqueLabel = false;
		private bool freeze = false;
		private ImageList images = null;

		public TreeControl()
		{
		}

		public bool AllowDrag
		{
			get { return allowDrag; }
			set { allowDrag = value; }
		}

		public bool Editable
		{
			get { return editable; }
			set { editable = value; }
		}

		public bool ShowIcons
		{
			get { return showIcons; }
			set { showIcons = value; }
		}

		public bool UniqueLabel
		{
			get { return uniqueLabel; }
			set { uniqueLabel = value; }
		}

		public bool Freeze
		{
			get { return freeze; }
			set { freeze = value; }
		}

		public void AttachTree(TreeControlNode root, ImageList images)
		{
			this.images = images;
			Nodes.Clear();
			ImageList = showIcons ? images : null;
			if(root != null)
			{
				Nodes.Add(root);
				root.ExpandAll();
			}
		}
	}
}
