using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Welvitor;
using Welvitor.Controls;
using Welvitor.SequenceLib;

namespace Welvitor.SequenceEdit
{
	/// <summary>
	/// Tree node for a test within a sequence, holding its own copy of the
	/// library item's properties
	/// </summary>
	[ComVisible(false)]
	public class TestItem : TreeControlNode
	{
		#region Constructor support
		/// <summary>
		/// Constructor
		/// </summary>
		public TestItem()
		{
		}

		/// <summary>
		/// Constructs a new item from the given entry
		/// </summary>
		/// <param name="parent">Back link to parent</param>
		/// <param name="libEntry">The library item from which to create a slot</param>
		/// <param name="active">Initial state of the active flag for this item</param>
		internal TestItem(SequenceTest parent,LibItem libEntry, bool active)
		{
			m_parent = parent;

			// Get data from the library
			m_libEntry = libEntry;
			this.ImageIndex = m_libEntry.ImageIndex;
			this.SelectedImageIndex = m_libEntry.ImageIndex;
			Checked = active;		// TreeControlNode property

			// Copy the default properties so it can be edited
			m_properties = libEntry.DefaultProperties.Clone();
			// The handlers are attached to the cloned defaults, so edits here never reach the
			// library item's DefaultProperties.
			m_properties.ValidateProperty += new PropDataCollection.ValidatePropertyHandler(ValidatePropertyEvent);
			m_properties.VariableChanged += new PropDataCollection.VariableChangedHandler(PropertyChangedEvent);
		}

		/// <summary>
		/// For derived classes to do anything after the creation process
		/// is complete
		/// </summary>
		internal virtual void AfterCreate()
		{
		}
		/// <summary>
		/// Event handler for handling property changes for the slot.  This
		/// is fired both for changes via the property view and for direct
		/// document editing.
		/// </summary>
		/// <param name="sender">The slot item whose property changed</param>
		/// <param name="e">Contains the change data</param>
		protected virtual void PropertyChangedEvent(object sender, PropDataCollection.VariableChangedEventArgs e)
		{
			// If the change did not come from the property editor, leave
			if(e.SourceIsPropertyEditor == false)
				return;

			switch(e.Data.Variable)
			{
				case "Name":
					{
						// Setting Text also writes the name back into the Name property through
						// the Text setter.
						this.Text = e.Data.AsString;
					}
					break;

				case "Active":
					Checked = (e.Data as PropBoolItem).GetValue;
					break;
			}

			// This is the only place where the document can be marked dirty
			// based on a property editor change.
			TestParent.Dirty = true;
		}

		/// <summary>
		/// Event handler for pre-change validation.  Rejects a blank name.
		/// If anything else changes in the future, add a clause here.
		/// </summary>
		/// <param name="sender">Unused</param>
		/// <param name="e">Validated data</param>
		protected virtual void ValidatePropertyEvent(object sender, PropDataCollection.ValidatePropertyEventArgs e)
		{
			// If the change did not come from the property editor, leave
			if(e.SourceIsPropertyEditor == false)
				return;

			if(e.Data.Variable != "Name")
				return;

			// A blank name is refused and the edit is cancelled before it is stored.
			if(e.Content.Length == 0)
			{
				MessageBox.Show("Test name cannot be blank","Name Edit");
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Checks for a unique title in the given node
		/// </summary>
		/// <param name="iName">Name to check for</param>
		/// <param name="parent">Node to check within</param>
		/// <returns>True if no other child node carries the name</returns>
		private bool UniqueName(string iName,TreeNode parent)
		{
			foreach(TreeNode node in parent.Nodes)
			{
				// This node is skipped so its own current name does not count as a duplicate.
				if((node != this) && (node.Text == iName))
					return false;
			}

			return true;
		}
		#endregion Constructor support

		#region Derived virtuals
		/// <summary>
		/// Constructs the Active menu item on a context menu.  This will handle common code
		/// for propagating state changes to items.
		/// </summary>
		/// <returns>The menu item for the context menu</returns>
		protected MenuItem GetActiveMenuItem()
		{
			// Call back for checkmark changes
			MenuItem item = new MenuItem("Active",new EventHandler(ActiveMenuItemClicked));
			item.Checked = Checked;

			return item;
		}

		/// <summary>
		/// Handles the events that come from the active menu item.
		/// </summary>
		/// <param name="sender">Clicked object; not used in this context</param>
		/// <param name="e">Not used in this context</param>
		private void ActiveMenuItemClicked(object sender,EventArgs e)
		{
			this.Checked = !this.Checked;

			// Propagate to property collection
			m_properties["Active"].Value = this.Checked;
		}

		/// <summary>
		/// Updates the properties for sequences and timings
		/// </summary>
		/// <param name="varName">The variable names for the property to update</param>
		/// <param name="content">The new content for the property variable</param>
		internal void UpdateProperty(string varName,string content)
		{
			// Every value is written with notification off, so external updates do not raise
			// VariableChanged and do not mark the document dirty.
			switch(varName)
			{
				case "Name":	// Update text for those tests not managed by parent
					this.Text = content;
					if(m_properties != null)	// Other than action
					{
						(m_properties["Name"] as PropStringItem).SetValue(content,false);
					}
					break;

				case "Active":
					// Only the exact lowercase "true" sets Checked. "True" or "1" clear it.
					this.Checked = content == "true";
					if(m_properties != null)	// Other than action
					{
						(m_properties["Active"] as PropBoolItem).SetValue(Checked,false);
					}
					break;

				default:	// Update the property display.  Only if set
					if(m_properties == null)
						return;

					PropDataBase pdb = m_properties[varName];
					// Unknown variable names are ignored.
					if(pdb == null)
						return;

					// Data types not listed here are left unchanged.
					switch(pdb.DataType)
					{
						case ValidPropDataTypes.String:	// Possible variable overhead on these - like in script editor
						case ValidPropDataTypes.IpAddress:
						case ValidPropDataTypes.Url:
						case ValidPropDataTypes.Password:
							// Update the value; do not notify
							(pdb as PropStringItem).SetValue(content,false);
							break;

						case ValidPropDataTypes.Integer:
							// Update the value; do not notify
							(pdb as PropIntegerItem).SetValue(content,false);
							break;

						case ValidPropDataTypes.Float:
							// Update the value; do not notify
							(pdb as PropFloatItem).SetValue(content,false);
							break;

						case ValidPropDataTypes.Bool:
							// Update the value; do not notify
							(pdb as PropBoolItem).SetValue(content == "true",false);
							break;

						case ValidPropDataTypes.Enum:
							// Update the value; do not notify
							(pdb as PropEnumItem).SetValue(content,false);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// The new object will be built with only a back link to the created object
		/// All class values will have to be set by the outside entity.  This also
		/// assumes that the object has a parameterless constructor
		/// </summary>
		/// <returns>A new editable tree control node</returns>
		public override object Clone()
		{
			// The runtime type is preserved, so each derived type needs a public parameterless
			// constructor or this throws.
			TestItem newItem = (TestItem)System.Activator.CreateInstance(this.GetType());

			// Do the most derived work first
			newItem.CopySource(this);

			// Clone all children as well
			if(Nodes.Count > 0)
			{
				foreach(TreeNode item in Nodes)
				{
					// Children are copied through their own Clone, so the whole subtree is
					// duplicated.
					newItem.Nodes.Add((TreeNode)item.Clone());
				}
			}

			return newItem;
		}

		/// <summary>
		/// Does the copy work from a clone, below the editable level
		/// </summary>
		/// <param name="src">The source editable tree control node</param>
		public override void CopySource(TreeControlNode src)
		{
			// We know that this is at least as derived as we are
			base.CopySource(src);

			// Do our specific copy work
			TestItem derivedSrc = (TestItem)src;

			// Get data from the library
			m_libEntry = derivedSrc.m_libEntry;

			// Copy the properties
			if(derivedSrc.m_properties != null)
			{
				// The clone gets its own property copy with its own handlers, so edits to it leave
				// the source's values alone. The library entry and the parent back link stay
				// shared.
				m_properties = derivedSrc.m_properties.Clone();
				m_properties.ValidateProperty += new PropDataCollection.ValidatePropertyHandler(ValidatePropertyEvent);
				m_properties.VariableChanged +=new PropDataCollection.VariableChangedHandler(PropertyChangedEvent);
			}

			m_parent = derivedSrc.m_parent;
		}

		/// <summary>
		/// Virtual accessor to return the context menu appropriate for this
		/// object state.  If null, will not display anything.  Implies that
		/// certain operations, such as copy/cut, will not work
		/// </summary>
		/// <returns>The context menu</returns>
		public override ContextMenu ActiveContextMenu()
		{
			// Nothing for now
			return null;
		}

		/// <summary>
		/// Reports the bits for clipboard actions supported by this object.  Since
		/// these token items cannot deal with children; only support cut, copy and delete.
		/// </summary>
		/// <returns>Bit map of copy, cut and delete actions</returns>
		public override ClipboardBits ClipboardActions()
		{
			// Paste is not included, so nothing can be pasted under this node.
			return ClipboardBits.Copy | ClipboardBits.Cut | ClipboardBits.Delete;
		}

		/// <summary>
		/// Reports the bits for drop targets accepted by this object as a parent
		/// target.  For this base class, always returns NoMove bit, as this is
		/// not re-creatable from the clipboard
		/// </summary>
		/// <param name="source">The source of the change</param>
		/// <returns>Bits for clipboard operations supported as parent level operations.
		/// This will also handle the default document-to-control tree operations</returns>
		public override MoveNodeBits CanMoveNode(TreeControlNode source)
		{
			// No copy here.  Either move within the tree itself, or drag/drop from palette	(Not supported now)
			return MoveNodeBits.NoMove;
		}
		/// <summary>
		/// Updates the tree label to be correct.  Because the tree does not pass
		/// the parent uptree to the child, need the parent method for label updates
		/// </summary>
		/// <param name="parent">Not used</param>
		public override void UpdateLabel(TreeControlNode parent)
		{
			// Nothing for now
		}

		/// <summary>
		/// Virtual method for handling changes in label
		/// </summary>
		/// <param name="label">New label</param>
		public override void OnLabelChanged(string label)
		{
			if(m_properties != null)
			{
				PropStringItem pb = m_properties["Name"] as PropStringItem;
				if(pb != null)
				{
					// The value is written without notification, so the dirty flag is set directly
					// below.
					pb.SetValue(label,false);
				}
			}

			// This is the only place where the document can be marked dirty
			// based on a tree editor change.
			TestParent.Dirty = true;
		}

		/// <summary>
		/// Called when a node has been selected.  If the property editor is
		/// open, ensure that the values that are displayed is updated to show
		/// this object.  If not open, open the editor
		/// </summary>
		public override void OnSelected()
		{
			// If the editor is open, make sure that the editor is shown as this object
			TestParent.SelectedNode = this;
		}

		/// <summary>
		/// Gets or sets text for this node.  Sets the Name property if the property is
		/// set.
		/// </summary>
		public override string Text
		{
			get
			{
				return base.Text;
			}
			// Before m_properties exists, only the label changes.
			set
			{
				// Always copy the text
				base.Text = value;
			
				// Set the property if we have it
				if(m_properties != null)
				{
					PropDataBase pb = m_properties["Name"];
					if(pb != null)
						pb.Value = value;
				}
			}
		}

		/// <summary>
		/// Handles the messaging associated with an owner draw checkbox event
		/// </summary>
		public override void OnChecked()
		{
			// Update the property as well
			if(m_properties != null)
			{
				PropBoolItem pb = m_properties["Active"] as PropBoolItem;
				pb.SetValue(Checked,false);	// Do not notify
			}

			// This is the only place where the document can be marked dirty
			// based on a tree editor change.
			TestParent.Dirty = true;
		}
		#endregion Derived virtuals

		#region Internal properties
		/// <summary>
		/// Accessor to the library entry
		/// </summary>
		internal LibItem LibraryEntry
		{
			get {return m_libEntry;}
		}

		/// <summary>
		/// Accessor to the parent
		/// </summary>
		protected SequenceTest TestParent
		{
			get
			{
				return m_parent;
			}
		}

		/// <summary>
		/// Accessor to the property list
		/// </summary>
		internal PropDataCollection PropertyList
		{
			get
			{
				return m_properties;
			}
		}
		#endregion Internal properties



		#region private data
		/// <summary>
		/// The back link is shared by clones and is used to mark the document dirty.
		/// </summary>
		private SequenceTest m_parent;	// Back link

		private LibItem m_libEntry = null;		// Definition of the related library entry

		// The clone of the default properties for the items in the library
		private PropDataCollection m_properties = null;
		#endregion private data
	}
}
