/*
 * A user control that pairs a TreeControl with a toolbar whose buttons toggle tree checkboxes and
 * icons, open the options dialog, show the status view and run a test. The execute button's
 * enabled state comes from two places. TreeNodeSelected records whether the selected node is a
 * UserTestNode, and SessionStateChanged re-enables the button from that flag only when the session
 * returns to Idle. Freeze locks the tree and disables the options button together. The
 * session-state subscription made in the constructor is removed in Dispose.
 */
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.XPath;
using Welvitor;

namespace Welvitor.SequenceEdit
{
	[ComVisible(false)]
	public class SequencerControl : System.Windows.Forms.UserControl
	{
		private Welvitor.Controls.TreeControl treeControl;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton iconsButton;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton checkboxesButton;
		private System.Windows.Forms.ToolBarButton toolsButton;
		private System.Windows.Forms.ToolBarButton execButton;
		private System.Windows.Forms.ToolBarButton statusButton;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Mirrors treeControl.Freeze; it is changed only through the Freeze property.
		/// </summary>
		private bool frozen = false;
		/// <summary>
		/// Holds a new dialog for each options click, and that dialog is disposed after it closes.
		/// </summary>
		private SequenceOptions optionsPanel = null;
		/// <summary>
		/// True when the last selected node is a UserTestNode; it is read again when the session
		/// returns to Idle.
		/// </summary>
		private bool executableTest = false;

		public SequencerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// set toolbar buttons
			checkboxesButton.Pushed = treeControl.CheckBoxes;
			iconsButton.Pushed = treeControl.ShowIcons;
			// The execute button stays disabled until an executable test node is selected.
			execButton.Enabled = false;
			execButton.Pushed = false;

			// set up a listener for session state changes
			SessionState.SessionStateChanged +=new SessionStateEventHandler(SessionStateChanged);

			// add a selected node to check executability
			treeControl.NodeSelected += new Welvitor.Controls.TreeControl.NodeSelectedHandler(TreeNodeSelected);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				SessionState.SessionStateChanged -= new SessionStateEventHandler(SessionStateChanged);
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SequencerControl));
			this.treeControl = new Welvitor.Controls.TreeControl();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.checkboxesButton = new System.Windows.Forms.ToolBarButton();
			this.iconsButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.execButton = new System.Windows.Forms.ToolBarButton();
			this.statusButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolsButton = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeControl
			// 
			this.treeControl.AllowDrag = true;
			this.treeControl.AllowDrop = true;
			this.treeControl.CheckBoxes = true;
			this.treeControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeControl.Editable = true;
			this.treeControl.Location = new System.Drawing.Point(0, 28);
			this.treeControl.Name = "treeControl";
			this.treeControl.SelectedNode = null;
			this.treeControl.ShowIcons = true;
			this.treeControl.Size = new System.Drawing.Size(440, 324);
			this.treeControl.TabIndex = 3;
			this.treeControl.UniqueLabel = false;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																																							 this.checkboxesButton,
																																							 this.iconsButton,
																																							 this.toolBarButton2,
																																							 this.execButton,
																																							 this.statusButton,
																																							 this.toolBarButton3,
																																							 this.toolsButton});
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(440, 28);
			this.toolBar.TabIndex = 4;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// checkboxesButton
			// 
			this.checkboxesButton.ImageIndex = 0;
			this.checkboxesButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.checkboxesButton.ToolTipText = "Show Checkboxes";
			// 
			// iconsButton
			// 
			this.iconsButton.ImageIndex = 1;
			this.iconsButton.Pushed = true;
			this.iconsButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.iconsButton.ToolTipText = "Show Icons";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// execButton
			// 
			this.execButton.ImageIndex = 5;
			this.execButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.execButton.ToolTipText = "Execute Test";
			// 
			// statusButton
			// 
			this.statusButton.ImageIndex = 4;
			this.statusButton.ToolTipText = "Show Status";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolsButton
			// 
			this.toolsButton.ImageIndex = 3;
			this.toolsButton.ToolTipText = "Options";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Red;
			// 
			// SequencerControl
			// 
			this.Controls.Add(this.treeControl);
			this.Controls.Add(this.toolBar);
			this.Name = "SequencerControl";
			this.Size = new System.Drawing.Size(440, 352);
			this.ResumeLayout(false);

		}
		#endregion

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button == this.checkboxesButton)
			{
				// Each toggle branch copies the button's Pushed state straight into the matching
				// tree setting.
				this.treeControl.CheckBoxes = this.checkboxesButton.Pushed;
			}
			else if (e.Button == iconsButton)
			{
				this.treeControl.ShowIcons = this.iconsButton.Pushed;
			}
			else if (e.Button == toolsButton)
			{
				// show tools panel
				optionsPanel = new SequenceOptions();
				// Settings are written only on OK; the dialog is disposed in both cases.
				if (optionsPanel.ShowDialog() == DialogResult.OK)
				{
					optionsPanel.UpdateConfiguration();
				}
				optionsPanel.Dispose();
			}
			else if (e.Button == execButton)
			{
				// the button is disabled unless a selected executable test node exists
				if(this.execButton.Pushed)
				{
					Core.ExecuteTest();
				}
				else
				{
					// stay pushed until the test is executed
					this.execButton.Pushed = true;
				}
			}
			else if (e.Button == statusButton)
			{
				// The status view is opened only when none exists, so repeated clicks do not
				// create duplicates.
				if (Core.SystemViewManager.StatusView == null)
					WelvitorInterop.ShowStatusView();
			}
		}

		/// <summary>
		/// Any non-Idle state disables execution; Idle restores the enabled state from
		/// executableTest and releases the button.
		/// </summary>
		private void SessionStateChanged(SessionStateEventArgs e)
		{
			if(e.State == SessionStates.Idle)
			{
				this.execButton.Enabled = executableTest;
				this.execButton.Pushed = false;
			}
			else
			{
				this.execButton.Enabled = false;
			}
		}

		/// <summary>
		/// A null selection disables execution; for example, selecting a UserTestNode enables the
		/// button and releases it.
		/// </summary>
		private void TreeNodeSelected(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if(e.Node == null)
			{
				this.executableTest = false;
			}
			else
			{
				this.executableTest = (e.Node is UserTestNode);
			}
			this.execButton.Enabled = this.executableTest;
			this.execButton.Pushed = false;
		}

		internal Welvitor.Controls.TreeControl Tree
		{
			get { return this.treeControl; }
		}

		/// <summary>
		/// Setting this updates the field, the tree's freeze state and the options button together,
		/// so the three never disagree.
		/// </summary>
		internal bool Freeze
		{
			get { return this.frozen; }
			set 
			{ 
				this.frozen = value; 
				this.treeControl.Freeze = this.frozen;
				this.toolsButton.Enabled = !this.frozen;
			}
		}
	}
}
