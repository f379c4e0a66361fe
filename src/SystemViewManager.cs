/*
 * Creates and tracks the three host-parented views and keeps them in step with Core and the
 * session state. The sequence view has to exist first: the property and status views return
 * without creating anything while it is null. Tree events update Core.ActiveSequence (selection
 * and dirty flag) and refresh the property editor's list. Each Closed handler unhooks its events
 * and clears the matching form field and parent handle. SessionStateHandler freezes editing
 * outside Idle, copies view bounds on Saving, and starts, stops or clears the status log.
 */
using System;
using System.Windows.Forms;
using Welvitor.Controls;
using Welvitor.SequenceEdit;

namespace Welvitor
{
	/// <summary>
	/// Creates and tracks the sequencer, property and status views
	/// </summary>
	internal class SystemViewManager
	{
		/// <summary>
		/// Fraction handed to the property control's WidthRatio each time a property view is
		/// created.
		/// </summary>
		private float propWidthRatio = 0.5f;

		private MdiPropertyForm propertyForm = null;
		private IntPtr propertyParent = IntPtr.Zero;

		private MdiSystemForm systemForm = null;
		private IntPtr systemParent = IntPtr.Zero;

		private StatusView statusView = null;
		private IntPtr statusParent = IntPtr.Zero;

		internal SystemViewManager()
		{
			SessionState.SessionStateChanged += new SessionStateEventHandler(SessionStateHandler);
		}

		internal void UpdateViews()
		{
			// Does nothing before a sequence view exists. Otherwise it reattaches the active
			// sequence to the existing tree.
			if(systemForm == null || systemForm.Handle == IntPtr.Zero)
				return;

			SequenceTest sequence = Core.ActiveSequence;
			TreeControl tree = systemForm.SequencerControl.Tree;
			tree.AttachTree(sequence.Root, sequence.Images);
			// Feeding the tree's current selection through the selection handler syncs Core's
			// selected node and the property list without a user click.
			SequenceTreeNodeSelected(tree, new TreeViewEventArgs(tree.SelectedNode));
		}

		internal void CreateSequencerView(IntPtr handle)
		{
			systemParent = handle;
			systemForm = new MdiSystemForm(systemParent);

			TreeControl tree = systemForm.SequencerControl.Tree;
			SequenceTest sequence = Core.ActiveSequence;
			// Assumes Core.ActiveSequence and Core.SequencerLibrary are set. Help is applied only
			// when both the library's help file and its tree topic are non-null.
			tree.AttachTree(sequence.Root, sequence.Images);
			tree.Enabled = true;

			if(Core.SequencerLibrary.HelpFile != null && Core.SequencerLibrary.HelpTreeControl != null)
			{
				systemForm.HelpFile = Core.SequencerLibrary.HelpFile;
				systemForm.HelpTopic = Core.SequencerLibrary.HelpTreeControl;
			}

			tree.PropertyOpen += new TreeControl.PropertyPanelHandler(OpenProperties);
			tree.NodeSelected += new TreeControl.NodeSelectedHandler(SequenceTreeNodeSelected);
			tree.OnDirty += new EventHandler(TreeLayoutChanged);

			systemForm.Closed += new EventHandler(SequenceViewClosed);
			systemForm.Visible = true;
		}

		private void TreeLayoutChanged(object sender, EventArgs e)
		{
			Core.ActiveSequence.Dirty = true;
		}

		private void SequenceViewClosed(object sender, EventArgs e)
		{
			TreeControl tree = systemForm.SequencerControl.Tree;
			tree.PropertyOpen -= new TreeControl.PropertyPanelHandler(OpenProperties);
			tree.NodeSelected -= new TreeControl.NodeSelectedHandler(SequenceTreeNodeSelected);
			tree.OnDirty -= new EventHandler(TreeLayoutChanged);
			// Attaching nulls releases the sequence nodes from the closed tree.
			tree.AttachTree(null, null);

			systemForm.Closed -= new EventHandler(SequenceViewClosed);
			systemForm = null;
			systemParent = IntPtr.Zero;
		}

		private void SequenceTreeNodeSelected(object sender, TreeViewEventArgs e)
		{
			// The selection is stored before PropertyList is read, so the editor gets the list
			// Core reports after the change.
			Core.ActiveSequence.SelectedNode = e.Node;

			if(propertyForm != null)
			{
				propertyForm.PropControl.PropDataList = Core.ActiveSequence.PropertyList;
			}
		}

		internal void CreatePropertyView(IntPtr handle)
		{
			if(systemForm == null)
				return;

			propertyParent = handle;
			propertyForm = new MdiPropertyForm(propertyParent);
			propertyForm.PropControl.WidthRatio = propWidthRatio;

			if(Core.SequencerLibrary.HelpFile != null)
			{
				propertyForm.HelpFile = Core.SequencerLibrary.HelpFile;
			}

			propertyForm.PropControl.PropDataList = Core.ActiveSequence.PropertyList;
			propertyForm.Closed += new EventHandler(PropertyViewClosed);
			propertyForm.Visible = true;
		}

		private void PropertyViewClosed(object sender, EventArgs e)
		{
			propertyForm.Closed -= new EventHandler(PropertyViewClosed);
			propertyForm = null;
			propertyParent = IntPtr.Zero;
		}

		private void OpenProperties(object sender, TreeControl.PropertyPanelEventArgs e)
		{
			// Asks the host to open its property panel by posting the command registered through
			// Core.Initialize.
			WelvitorInterop.ShowPropertyPanel();
		}

		internal void CreateStatusView(IntPtr handle)
		{
			if(systemForm == null)
				return;

			statusParent = handle;
			statusView = new StatusView(statusParent);
			statusView.Closed += new EventHandler(StatusViewClosed);
			statusView.Visible = true;
		}

		private void StatusViewClosed(object sender, EventArgs e)
		{
			statusView.Closed -= new EventHandler(StatusViewClosed);
			statusView = null;
			statusParent = IntPtr.Zero;
		}

		private void SessionStateHandler(SessionStateEventArgs e)
		{
			// Any state but Idle freezes both editors; for example, Loading, Saving, Recording and
			// Paused all set freeze to true.
			bool freeze = (e.State != SessionStates.Idle);

			if(systemForm != null)
			{
				systemForm.SequencerControl.Freeze = freeze;
			}

			if(propertyForm != null)
			{
				propertyForm.PropControl.Freeze = freeze;
			}

			if(e.State == SessionStates.Saving)
			{
				if(systemForm != null)
				{
					Core.SequencerViewBounds = systemForm.Bounds;
				}

				if(propertyForm != null)
				{
					Core.PropertyViewBounds = propertyForm.Bounds;
				}
			}

			if(statusView != null)
			{
				// Recording clears and starts the log, and Idle stops it. Every other state,
				// including Playing, Paused and Empty, clears the view.
				switch(e.State)
				{
					case SessionStates.Recording:
						statusView.Clear();
						statusView.StartRecord();
						break;
					case SessionStates.Idle:
						statusView.StopRecord();
						break;
					default:
						statusView.Clear();
						break;
				}
			}
		}

		internal bool IsSequencerVisible
		{
			get
			{
				return systemForm != null && systemForm.Visible;
			}
		}

		internal StatusView StatusView
		{
			get
			{
				return statusView;
			}
		}
	}	// End SystemViewManager
}
