using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Welvitor.SequenceLib;

namespace Welvitor
{
	[ComVisible(false)]
	public class PropControl : System.Windows.Forms.Panel, IHelpCallback
	{
		private Panel					m_basePanel = new Panel();
		private Panel					m_noPropPanel = new Panel();
		private Label					m_noPropLabel = new Label();
		private PropDataCollection		m_itemList = null;
		private CategoryPanel[]			m_catList = null;
		private bool					b_bFrozen = false;
		private string					helpTopic = null;
		#region HelpCallback
		private HelpChangedEvent		helpChanged = null;   // Wrapper delegate 

		// this and the next methods can be provided by the C# compiler:
		public event HelpChangedEvent HelpChanged
		{
			// Synchronized locks the instance during add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				helpChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				helpChanged -= value;
			}
		}

		/// <summary>
		/// These help members accept and discard values; help topics reach the form only through
		/// HelpChanged.
		/// </summary>
		public string HelpFile
		{
			get { return null; }
			set { }
		}

		public string HelpID
		{
			get { return null; }
			set { }
		}
		#endregion
		private TextBox					textControl;
		private ComboBox				listControl;
		private int						editHeight;
		internal PropDataCollection		PropDataList
		{
			get { return m_itemList; }
			set
			{
				// calling this property setter with a null value will 'clear' things...

				if (value == null && m_itemList != null)
				{
					// special case... want to clear things
					Clear();
					// and get rid of our form stuff
					m_basePanel.Visible = false;
					m_noPropPanel.Visible = true;

					if (helpChanged != null)
						helpChanged(this,new HelpChangedEventArgs(null,null));

					return;
				}

				helpTopic = (value==null) ? null : value.HelpTopic;

				this.SuspendLayout();
				// The panels swap only when going from no list to a list; replacing one list with
				// another keeps the base panel shown.
				if (value != null && m_itemList == null)
				{
					m_noPropPanel.Visible = false;
					m_basePanel.Visible = true;
				}

				Clear();	// get rid of old stuff

				m_itemList = value;
				BuildForm();

				this.ResumeLayout();
				// The stored ratio is reapplied so the new category panels keep the previous
				// split.
				WidthRatio = widthRatio;

				if (helpChanged != null)
					helpChanged(this,new HelpChangedEventArgs(this, helpTopic));
			}
		}
		private float							widthRatio = 0.5f;
		internal float							WidthRatio
		{
			get
			{
				if (m_catList == null)
					return 0.0f;

				// The ratio is read from the first category only; the LeftPanelWidth setter keeps
				// all panels equal.
				return (float) m_catList[0].LeftPanelWidth / (float) m_catList[0].Width;
			}
			set
			{
				//set the left panel width ratio
				if (value <= 0 || value > 1.0)
					return;	// invalid value!
				widthRatio = value;
				if (m_catList==null)
					return; // no categories at the moment...

				// set the left panel.
				int newWidth = (int) System.Math.Round((double)(m_catList[0].Width * value));
				// keep the panel within bounds...
				newWidth = System.Math.Max(System.Math.Min(newWidth, m_catList[0].Width - this.Font.Height), this.Font.Height);
				LeftPanelWidth = newWidth;
			}
		}
		internal int							LeftPanelWidth
		{
			get
			{
				if (m_catList==null)		// not 100% compatible with the rest of the .NET framework, but better
					return 0;				// then crashing.
				return m_catList[0].LeftPanelWidth;
			}
			set
			{
				if (m_catList==null)		// not 100% compatible with the rest of the .NET framework, but better
					return;					// then crashing.

				foreach (CategoryPanel p in m_catList)
					p.LeftPanelWidth = value;

				// The stored ratio is recomputed from the width actually set, so it reflects any
				// clamping.
				widthRatio = (float) value / (float) m_catList[0].Width;

				this.Invalidate(this.ClientRectangle);
				this.Refresh();
			}
		}
		internal bool						Freeze
		{
			get { return b_bFrozen; }
			set { b_bFrozen = value; }
		}
		internal int						EditHeight
		{
			get { return editHeight; }
		}
		internal TextBox					EditControl
		{
			get { return textControl; }
		}
		internal ComboBox					ListControl
		{
			get { return listControl; }
		}

		public PropControl()
		{
			this.SuspendLayout();

			Dock = DockStyle.Fill;
			AutoScroll = true;
			BorderStyle = BorderStyle.None;

			m_noPropPanel.BorderStyle = BorderStyle.FixedSingle;
			m_noPropPanel.Dock = DockStyle.Fill;
			m_noPropPanel.Visible = true;
			m_noPropPanel.Parent = this;

			m_noPropLabel.Text = "None";
			m_noPropLabel.TextAlign = ContentAlignment.MiddleCenter;
			m_noPropLabel.Dock = DockStyle.Fill;
			m_noPropLabel.Parent = m_noPropPanel;

			m_basePanel.BorderStyle = BorderStyle.FixedSingle;
			m_basePanel.Dock = DockStyle.Top;
			m_basePanel.Visible = false;		// Not visible until there are controls to look at
			m_basePanel.Parent = this;

			textControl = new TextBox();
			editHeight = textControl.PreferredHeight;
			textControl.Visible = false;
			textControl.BorderStyle = BorderStyle.FixedSingle;
			textControl.AutoSize = false;

			listControl = new ComboBox();
			listControl.Visible = false;

			this.ResumeLayout(false);
		}

		protected override void OnResize(EventArgs e)
		{
			// Check to see if the m_catList pointer has
			// been setup yet
			base.OnResize(e);

			if (m_catList != null) {
				// reset the left panel width
				LeftPanelWidth = (int) System.Math.Round((double)(m_catList[0].Width * widthRatio));

				Invalidate(ClientRectangle);
				this.Refresh();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press anywhere on the control ends the current edit unless it lands on the edit
			// box.
			DefocusControl(PointToScreen(new Point(e.X,e.Y)));
			base.OnMouseDown(e);
		}

		// called by our owning property list whenever variables change.
		internal void VariableChanged(object sender,PropDataCollection.VariableChangedEventArgs e)
		{
			// Changes made through the editor are already on screen; only changes from elsewhere
			// force a redraw.
			if (!e.SourceIsPropertyEditor) {
				InvalidateAll(this);	// Mono's Invalidate(true) reaches the direct children only
				this.Refresh();	// forces redraw right now
			}
		}

		private static void InvalidateAll(Control control)
		{
			control.Invalidate();
			foreach (Control child in control.Controls)
				InvalidateAll(child);
		}

		private void Clear()
		{
			if (m_itemList == null)
				return;

			// The old list is unsubscribed before it is dropped, so it no longer calls back here.
			m_itemList.VariableChanged -= VariableChanged;

			textControl.Visible = false;
			listControl.Visible = false;
			textControl.Parent = this;		// the edit boxes outlive the panels
			listControl.Parent = this;
			// m_catList is set whenever m_itemList is, because both are filled together in
			// BuildForm.
			foreach (CategoryPanel cat in m_catList)
				cat.Dispose();
			m_basePanel.Controls.Clear();

			m_catList = null;				// out with the old...
			m_itemList = null;				// and the old!
		}
		private void BuildForm()
		{
			if (m_itemList == null)
				return;	// obviously, can't build it without our itemList.

			int height = 0;

			System.Collections.ArrayList cats = new System.Collections.ArrayList();

			CategoryPanel cat = null;
			int itemIndex = 0;
			// The list must start with a Category item, and every other item belongs to the last
			// category before it. itemIndex counts every item, categories included.
			foreach (PropEditBase item in m_itemList)
			{
				if (item.DataType == ValidPropDataTypes.Category)
				{
					// is this the first category we have seen?
					if (cat != null)
					{
						// nope, not the first, we need to finish this one up...
						cats.Add(cat);
						height += cat.Height;
					}
					// set up the next category we are working on.
					cat = new CategoryPanel(item.Label,itemIndex++,this);
				}
				else
				{
					// otherwise, we have a normal editor we want to slap in here.

					cat.AddProperty(item);

					itemIndex++;
				}
			}
			// finish up the last category, if applicable

			if (cat != null)
			{
				cats.Add(cat);
				height += cat.Height;
			}

			// The base panel is as tall as all its categories together.
			m_basePanel.Height = height;

			// copy the final results out of the array list and into a static array-o-props.
			m_catList = new CategoryPanel[cats.Count];
			cats.CopyTo(m_catList);

			for (int j = m_catList.Length-1; j > -1; j--)
				m_catList[j].Parent = m_basePanel;

			// The subscription comes after the build, so change events always find m_catList.
			m_itemList.VariableChanged += VariableChanged;
		}

		internal void FinishEdit(Control ctrl)
		{
			if (ctrl == null)
				return;

			// Tag holds the item being edited. A null Tag means the edit has already ended, so
			// only the hiding runs.
			PropEditBase pItem = (PropEditBase)ctrl.Tag;

			if (pItem != null)
			{
				PropDataCollection.ValidatePropertyEventArgs args = 
					new PropDataCollection.ValidatePropertyEventArgs(pItem,true,ctrl.Text);
				// A cancelled validation leaves the value unchanged but still closes the editor.
				m_itemList.CallValidateProperty(args);

				if (!args.Cancel)
					pItem.Update(ctrl.Text);
			}

			ctrl.Tag = null;	// taken: the LostFocus of the hiding box ends the edit only
			ctrl.Visible = false;
			InvokeLostFocus(ctrl, EventArgs.Empty);	// Mono sends no LostFocus when the box hides
			ctrl.Parent = this;

			this.Refresh();
		}
		internal void DefocusControl(Point pt)
		{
			// this function is called by the property control whenever the mouse button is pressed.
		
			// gather up the various focus controls we have, and find the visible one
			Control focusCtrl = null;

			if (textControl.Visible)
				focusCtrl = textControl;
			else if (listControl.Visible)
				focusCtrl = listControl;

			// we only have two, and couldn't find visible ones.

			if (focusCtrl == null)
				return;

			// Bounds are parent-relative, so they are mapped through the parent before comparing
			// with the screen point.
			if (focusCtrl.Parent.RectangleToScreen(focusCtrl.Bounds).Contains(pt))
				return;		// no defocusing - they are clicking on the right control

			FinishEdit(focusCtrl);
		}
	}
}
