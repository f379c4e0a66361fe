using System;
using System.Windows.Forms;

namespace Welvitor.Controls
{
	/// <summary>
	/// How a node may be dropped or pasted onto a target node
	/// </summary>
	[Flags]
	public enum MoveNodeBits
	{
		NoMove		= 0,
		Child		= 1,
		Sibling		= 2,
		MoveBefore	= 4
	}

	/// <summary>
	/// The clipboard actions a node allows
	/// </summary>
	[Flags]
	public enum ClipboardBits
	{
		None	= 0,
		Copy	= 1,
		Cut		= 2,
		Delete	= 4
	}

	/// <summary>
	/// A node of the TreeControl: what the tree may do with it, and the
	/// hooks through which the tree tells it what was done
	/// </summary>
	public class TreeControlNode : TreeNode
	{
		private bool canDelete = false;
		private bool editable = false;
		private bool hasProperties = false;
		private bool radioNode = false;

		public TreeControlNode()
		{
		}

		/// <summary>
		/// Hides TreeNode.Text with a virtual property so derived nodes can override it; code
		/// holding a plain TreeNode reference still reaches base.Text directly.
		/// </summary>
		public new virtual string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		public bool CanDelete
		{
			get { return canDelete; }
			set { canDelete = value; }
		}

		public bool Editable
		{
			get { return editable; }
			set { editable = value; }
		}

		public bool HasProperties
		{
			get { return hasProperties; }
			set { hasProperties = value; }
		}

		/// <summary>
		/// Only one child of a radio node is checked at a time
		/// </summary>
		public bool RadioNode
		{
			get { return radioNode; }
			set { radioNode = value; }
		}

		/// <summary>
		/// Copies the tree settings of the source into this clone
		/// </summary>
		public virtual void CopySource(TreeControlNode src)
		{
			// Writes base.Text so that an override of Text in this clone is not run while copying.
			base.Text = src.Text;
			Checked = src.Checked;
			ImageIndex = src.ImageIndex;
			SelectedImageIndex = src.SelectedImageIndex;
			canDelete = src.canDelete;
			editable = src.editable;
			hasProperties = src.hasProperties;
			radioNode = src.radioNode;
		}

		public virtual ContextMenu ActiveContextMenu()
		{
			return null;
		}

		public virtual ClipboardBits ClipboardActions()
		{
			return ClipboardBits.None;
		}

		/// <summary>
		/// Base nodes accept no drop or paste; the result is a flags value, so derived nodes may
		/// combine Child, Sibling and MoveBefore.
		/// </summary>
		public virtual MoveNodeBits CanMoveNode(TreeControlNode source)
		{
			return MoveNodeBits.NoMove;
		}

		public virtual void UpdateLabel(TreeControlNode parent)
		{
		}

		public virtual void OnLabelChanged(string label)
		{
		}

		public virtual void OnSelected()
		{
		}

		public virtual void OnChecked()
		{
		}
	}
}
