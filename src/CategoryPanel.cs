using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Welvitor.SequenceLib;

namespace Welvitor
{
	/// <summary>
	/// Panel for displaying/editing category property contents.  Manages two
	/// panels, one for left and one for right, for name/value pairs.  The
	/// class is responsible for drawing the panel, validating any user
	/// input, relaying the changes to the collection, and displaying the 
	/// appropriate edit controls when appropriate.
	/// </summary>
	internal class CategoryPanel : System.Windows.Forms.Panel
	{
		#region Constructor support
		/// <summary>
		/// Sets up one category: a bold label row at the top and a content panel below it that
		/// later holds the name and value columns.
		/// </summary>
		internal CategoryPanel(string name, int categoryIndex, PropControl baseControl)
		{
			// The category's own entry sits at categoryIndex in the collection, and its properties
			// are expected in the entries right after it. RePaint and DetectValueSelect both read
			// from this index onward.
			m_itemBaseIndex = categoryIndex + 1;
			m_itemCount = 0;

			m_baseControl = baseControl;
			m_collection = m_baseControl.PropDataList;
			this.Dock = DockStyle.Top;

			m_fontHeight = m_baseControl.EditHeight;

			// Create the category label
			m_label = new Label();
			m_label.Text = name;
			m_label.BackColor = SystemColors.Control;
			m_label.ForeColor = SystemColors.ControlText;
			m_label.Font = new Font(this.Font, FontStyle.Bold);
			// The panel starts one row high for the label. Each AddProperty adds one row plus a
			// one-pixel separator.
			m_height = m_fontHeight;
			m_label.Height = m_height;
			m_label.Dock = DockStyle.Top;
			this.Height = m_height;
			m_label.MouseDown += new MouseEventHandler(LabelMouseDown);

			// Create the content panel and add it to the parent
			m_contentPanel = new Panel();
			m_contentPanel.Dock = DockStyle.Fill;
			// The fill panel is parented before the top-docked label. Docking follows the order
			// the controls were added, so swapping these two lines changes the layout.
			m_contentPanel.Parent = this;
			m_label.Parent = this;

		}
		#endregion Constructor support

		#region Panel management

		private void LabelMouseDown(object sender, MouseEventArgs e)
		{
			Control ctl = sender as Control;

			// The mouse position is relative to the label, so it is converted to screen
			// coordinates before it goes to the base control.
			m_baseControl.DefocusControl(ctl.PointToScreen(new Point(e.X,e.Y)));
		}

		/// <summary>
		/// Adds a new property item to the panel
		/// </summary>
		/// <param name="propItem">The item being added</param>
		internal void AddProperty(PropEditBase propItem)
		{
			// The split panels are made only on the first property. Until then m_leftPanel is
			// null, LeftPanelWidth's setter does nothing and its getter must not be used.
			if(m_leftPanel == null)
			{
				m_leftPanel = new Panel();
				m_leftPanel.Dock = DockStyle.Left;
				// The split starts halfway across the content panel.
				m_leftPanel.Width = m_contentPanel.Width/2;
				m_leftPanel.BackColor = SystemColors.Window;
				m_leftPanel.ForeColor = SystemColors.WindowText;
				m_leftPanel.Paint += new PaintEventHandler(RePaint);
				m_leftPanel.MouseDown += new MouseEventHandler(DoMouseDown);
				m_leftPanel.MouseMove += new MouseEventHandler(DoMouseMove);
				m_leftPanel.MouseUp += new MouseEventHandler(DoMouseUp);
				// Only the left panel watches MouseLeave, because the resize zone lies along its
				// right edge.
				m_leftPanel.MouseLeave += new EventHandler(DoMouseLeave);

				m_rightPanel = new Panel();
				m_rightPanel.Width = m_contentPanel.Width - m_leftPanel.Width;
				m_rightPanel.Dock = DockStyle.Fill;
				m_rightPanel.BackColor = SystemColors.Window;
				m_rightPanel.ForeColor = SystemColors.WindowText;
				m_rightPanel.Paint += new PaintEventHandler(RePaint);
				m_rightPanel.MouseDown += new MouseEventHandler(DoMouseDown);
				m_rightPanel.MouseMove += new MouseEventHandler(DoMouseMove);
				m_rightPanel.MouseUp += new MouseEventHandler(DoMouseUp);

				// The Fill panel is parented before the Left panel, for the same docking-order
				// reason as in the constructor.
				m_rightPanel.Parent = m_contentPanel;
				m_leftPanel.Parent = m_contentPanel;
				m_contentPanel.Parent = this;
			}

			m_itemCount += 1;
			// The row pitch is the font height plus one pixel for the separator. With an edit
			// height of 16 and three items, the panel is 16 + 3 × 17 = 67 pixels high.
			m_height += m_fontHeight + 1;

			this.Height = m_height;
		}

		/// <summary>
		/// Event handler for repainting the panels
		/// </summary>
		/// <param name="sender">The panel being drawn</param>
		/// <param name="e">The paint event data</param>
		private void RePaint(object sender, PaintEventArgs e)
		{
			// Before any property is added there are no rows to draw.
			if(m_itemCount == 0)
				return;

			// The cursor stays hidden for the whole paint and is shown again at the end, so every
			// path past here must reach Cursor.Show.
			Cursor.Hide();

			Graphics g = e.Graphics;
			Pen pen = new Pen(SystemColors.Control);
			// Both columns draw with the left panel's font.
			Font font = m_leftPanel.Font;
			Brush brush = new SolidBrush(SystemColors.WindowText);
			if(sender == m_leftPanel)
			{
				// Draw the "split" line
				g.DrawLine(pen,m_leftPanel.Right - 1,0,m_leftPanel.Right - 1,m_leftPanel.Bottom);
			}

			// Get some basic painting info
			bool paintLeft = sender == m_leftPanel;
			// Each row is drawn in a rectangle one font height tall. Y then advances by the same
			// fontHeight + 1 pitch that DetectValueSelect divides by.
			RectangleF rect = new RectangleF(0,0,0,m_fontHeight);
			StringFormat strFormat = new StringFormat(StringFormatFlags.NoWrap);

			int lineRight = 0;
			if(paintLeft)
			{
				// We are painting the left, so create a rect and calc the
				// line end for just the left panel
				rect.Width = m_leftPanel.Width - 1;
				lineRight = m_leftPanel.Right - 1;
			}
			else
			{
				// We are painting the right, so create a rect and calc the
				// line end for just the right panel
				rect.Width = m_rightPanel.Width;
				lineRight = m_rightPanel.Right - 1;
				// Values are centered, while labels keep the default left alignment.
				strFormat.Alignment = StringAlignment.Center;
			}

			// Load the ArrayList for the items being drawn
			ArrayList nameList = m_collection.PropDataArray;
			int curIndex = m_itemBaseIndex;
			for(int i = 0; i < m_itemCount; i += 1)
			{
				// This relies on the category's m_itemCount items sitting one after another from
				// m_itemBaseIndex in PropDataArray.
				PropEditBase propItem = nameList[curIndex] as PropEditBase;
				string label = (paintLeft) ? propItem.Label : propItem.AsString;

				g.DrawString(label,font,brush,rect,strFormat);
				rect.Y += m_fontHeight;
				// The separator goes on the pixel just below the text, and that pixel is then
				// skipped.
				g.DrawLine(pen,0,rect.Y,lineRight,rect.Y);
				rect.Y += 1;
				curIndex += 1;
			}

			brush.Dispose();
			pen.Dispose();
			strFormat.Dispose();

			Cursor.Show();
		}

		#endregion Panel management

		#region Editing support
		/// <summary>
		/// Determines if the mouse down was for a value edit, and where the mouse was
		/// relative to the value cell.
		/// </summary>
		/// <param name="mousePos">The mouse location, relative to the right panel</param>
		private void DetectValueSelect(Point mousePos)
		{
			// First compute which row was selected
			int rowNum = mousePos.Y / (m_fontHeight + 1);
			// Integer division by the row pitch gives the row. With a font height of 16, Y = 40
			// gives row 2, whose rectangle starts at Y = 34.
			Rectangle rowRect = new Rectangle(
				0,											// Left
				(m_fontHeight + 1) * rowNum,				// Top
				m_rightPanel.Width,							// Width
				m_fontHeight);								// Height

			// The value area is inset 2 pixels on the left, right and top, and ends 1 pixel above
			// the row's bottom. Clicks on that margin start no edit.
			Rectangle valueRect = new Rectangle(2,
				rowRect.Top + 2,
				rowRect.Width - 4,
				rowRect.Height - 3);
			if(valueRect.Contains(mousePos.X,mousePos.Y) == false)
				return;

			// This turns the row number into a collection index. A null item starts no edit.
			rowNum += m_itemBaseIndex;

			PropEditBase item = m_collection[rowNum];
			if(item == null)
				return;

			// Data types without a case here start no edit.
			switch(item.DataType)
			{
				case ValidPropDataTypes.Category:	// Cannot happen
					break;

				case ValidPropDataTypes.String:
				case ValidPropDataTypes.IpAddress:
				case ValidPropDataTypes.Url:
				case ValidPropDataTypes.Password:
					// Create the edit control and initialize it
					HandleStringEdit(item,rowRect);
					break;

				case ValidPropDataTypes.Integer:	// Fall through
				case ValidPropDataTypes.Float:
					HandleNumberEdit(item,rowRect);
					break;

				case ValidPropDataTypes.Bool:
					HandleBoolEdit(item,rowRect);
					break;

				case ValidPropDataTypes.Enum:
					HandleEnumEdit(item,rowRect);
					break;
			}
		}

		#region String Edit
		/// <summary>
		/// Handles all events involved in editing a string
		/// </summary>
		/// <param name="item">The item to be edited</param>
		/// <param name="window">Location and size of the edit window</param>
		private void HandleStringEdit(PropEditBase item,Rectangle window)
		{
			// The text box and the combo box belong to the base control and are shared by every
			// category. The other one is hidden so that only one editor shows.
			TextBox edit = m_baseControl.EditControl;
			m_baseControl.ListControl.Visible = false;
			// The editor is hidden while it is retargeted and moved, so it does not flash at its
			// old place.
			edit.Visible = false;
			edit.Tag = item;
			edit.Bounds = window;
			// The mask is reset for non-password items because the same text box is reused.
			edit.PasswordChar = (item.DataType == ValidPropDataTypes.Password) ? '*' : '\0';
			edit.Text = item.AsString;
			edit.Parent = m_rightPanel;
			edit.SelectAll();

			// Each edit adds these handlers and the LostFocus handler removes them. Without that
			// removal, handlers would stack up on the shared control.
			edit.KeyPress += new KeyPressEventHandler(StringEditKeyPress);
			edit.LostFocus += new EventHandler(StringEditLostFocus);
			edit.Visible = true;
			edit.Focus();
		}

		/// <summary>
		/// Handles unregistering events and updating data when an edit control
		/// loses the focus
		/// </summary>
		/// <param name="sender">The edit control that lost the focus</param>
		/// <param name="e">Event data</param>
		private void StringEditLostFocus(object sender, EventArgs e)
		{
			Control edit = sender as Control;

			// Removing with a new delegate works because delegates compare equal by target and
			// method.
			edit.KeyPress -= new KeyPressEventHandler(StringEditKeyPress);
			edit.LostFocus -= new EventHandler(StringEditLostFocus);

			// FinishEdit receives the control with its Tag still holding the item, or null after
			// Escape.
			m_baseControl.FinishEdit(edit);
		}

		/// <summary>
		/// Ends the edit on Enter and cancels it on Escape
		/// </summary>
		private void StringEditKeyPress(object sender, KeyPressEventArgs e)
		{
			bool change = false;
			switch(e.KeyChar)
			{
				case '\r':	// Return/Enter key
					change = true;
					break;

				case (char)Keys.Escape:	// ESC key - cancel
					change = true;
					(sender as Control).Tag = null;	// Will prevent further processing
					break;
			}

			if(change)
			{
				// Handled keeps the Enter or Escape character out of the text. The handlers are
				// removed inside the direct call, so a later LostFocus does not finish the edit
				// twice.
				e.Handled = true;
				StringEditLostFocus(sender, EventArgs.Empty);	// Mono sends no LostFocus when the box hides
			}
		}
		#endregion String Edit

		#region Numeric Edit
		/// <summary>
		/// Handles all events involved in editing a number
		/// </summary>
		/// <param name="item">The item to be edited</param>
		/// <param name="window">Location and size of the edit window</param>
		private void HandleNumberEdit(PropEditBase item,Rectangle window)
		{
			m_baseControl.EditControl.Visible = false;
			m_baseControl.ListControl.Visible = false;

			Control edit = null;
			if(item.DataType == ValidPropDataTypes.Integer)
			{
				PropIntegerItem pi = item as PropIntegerItem;
				// A combo box is used when the value may also be Infinite or Default, so those
				// words can be picked. The DropDown style still lets a number be typed.
				if(pi.AllowDefault || pi.AllowInfinite)
				{
					// We need a combo box
					edit = m_baseControl.ListControl;
					ComboBox cb = edit as ComboBox;
					cb.Items.Clear();
					cb.DropDownStyle = ComboBoxStyle.DropDown;
					if(pi.AllowInfinite)
						cb.Items.Add("Infinite");
					if(pi.AllowDefault)
						cb.Items.Add("Default");
				}
				else
					edit = m_baseControl.EditControl;
			}
			else
			{
				PropFloatItem pfi = item as PropFloatItem;
				if(pfi.AllowDefault)
				{
					// We need a combo box
					edit = m_baseControl.ListControl;
					ComboBox cb = edit as ComboBox;
					cb.Items.Clear();
					cb.DropDownStyle = ComboBoxStyle.DropDown;
					cb.Items.Add("Default");
				}
				else
					edit = m_baseControl.EditControl;
			}

			// This clears any mask left on the shared text box by a password edit.
			if(edit is TextBox)
				(edit as TextBox).PasswordChar = '\0';

			edit.Tag = item;
			edit.Bounds = window;
			edit.Text = item.AsString;
			edit.Parent = m_rightPanel;
			if(edit is TextBox)
				(edit as TextBox).SelectAll();
			else
				this.focusCount = 0;

			edit.LostFocus += new EventHandler(NumberEditLostFocus);
			edit.KeyPress += new KeyPressEventHandler(NumberEditKeyPress);

			edit.Visible = true;
			edit.Focus();
		}

		/// <summary>
		/// Handles unregistering events and updating data when an edit control
		/// loses the focus
		/// </summary>
		/// <param name="sender">The edit control that lost the focus</param>
		/// <param name="e">Event data</param>
		private void NumberEditLostFocus(object sender, EventArgs e)
		{
			if(sender is ComboBox)
			{
				// The first LostFocus of a combo edit only raises the count; the next one finishes
				// the edit.
				if(this.focusCount++ == 0)
					return;
			}

			Control edit = sender as Control;

			edit.LostFocus -= new EventHandler(NumberEditLostFocus);
			edit.KeyPress -= new KeyPressEventHandler(NumberEditKeyPress);

			m_baseControl.FinishEdit(edit);
		}

		/// <summary>
		/// Ends the edit on Enter, cancels it on Escape, and filters sign and
		/// period characters
		/// </summary>
		private void NumberEditKeyPress(object sender, KeyPressEventArgs e)
		{
			Control edit = sender as Control;
			bool change = false;
			switch(e.KeyChar)
			{
				case '\r':	// Return/Enter key
					change = true;
					break;

				case (char)Keys.Escape:	// ESC key - cancel
					change = true;
					edit.Tag = null;	// Will prevent further processing
					break;
			}

			if(change)
			{
				e.Handled = true;
				this.focusCount = 1;	// Mono sends no LostFocus when the box hides
				// With the count at 1, a combo box passes the check in NumberEditLostFocus, so
				// Enter or Escape finishes the edit at once.
				NumberEditLostFocus(sender, EventArgs.Empty);
				return;
			}

			// Characters can be allowable for numerics, valid for the data type,
			// but not logical when added to the string.  We need to check the overall
			// numeric string at this point to see that the character indeed passes.  We
			// will perform the following tests:
			//	Sign - Character must be the first character, and only once, and must
			//		suit the allowed range of the item
			//	Period - Character must not already be present, and if the sign is present,
			//		it must not be in the first position
			PropEditBase item = (PropEditBase)edit.Tag;
			// Integer bounds are widened to double so both types share one range check.
			bool isFloat = item.DataType == ValidPropDataTypes.Float;
			double min = 0;
			double max = 0;

			if(isFloat)
			{
				PropFloatItem pfi = (PropFloatItem)item;
				min = pfi.MinValue;
				max = pfi.MaxValue;
			}
			else
			{
				PropIntegerItem pi = (PropIntegerItem)item;
				min = pi.MinValue;
				max = pi.MaxValue;
			}
			// SelectionStart ignores any selection length, so the checks below use the caret's
			// start.
			int pos = ((edit is TextBox) ? ((TextBox)edit).SelectionStart : ((ComboBox)edit).SelectionStart);
		
			// Every key is refused by default, and each accepted case sets Handled back to false.
			e.Handled = true;
			switch(e.KeyChar)
			{
				case '-':	// Fall through
				case '+':
					// Only valid in first position.  Field inits to 0.
					if(pos > 0)
						return;

					if(edit.Text.Length > 0)
					{
						// A sign already in first place refuses another sign. The break and the
						// return both leave Handled true.
						if(edit.Text[0] == '-')
							break;
						if(edit.Text[0] == '+')
							return;
					}

					// See if the key matches the range
					if((e.KeyChar == '-') && (min >= 0))
						return;

					// With a range of 0 to 100, a minus is refused above and a plus is allowed
					// here.
					if((e.KeyChar == '+') && (max < 0))
						return;

					e.Handled = false;
					break;

				case '.':
					// Valid only if not already present
					if(edit.Text.IndexOf('.') >= 0)
						return;

					// A period typed before a leading sign would land ahead of it, so it is
					// refused.
					if((pos == 0) && (edit.Text.Length > 0))
					{
						if(edit.Text[0] == '-')
							break;
						if(edit.Text[0] == '+')
							return;
					}

					e.Handled = false;
					break;

				default:
					// Digits, letters and control keys all pass, because this filter checks only
					// signs and periods.
					e.Handled = false;
					break;
			}
		}
		#endregion Numeric Edit

		#region Bool Edit
		/// <summary>
		/// Handles all events involved in editing a boolean
		/// </summary>
		/// <param name="item">The item to be edited</param>
		/// <param name="window">Location and size of the edit window</param>
		private void HandleBoolEdit(PropEditBase item,Rectangle window)
		{
			ComboBox edit = m_baseControl.ListControl;
			edit.Visible = false;
			m_baseControl.EditControl.Visible = false;
			edit.Tag = item;
			// DropDownList limits the choice to the listed items.
			edit.DropDownStyle = ComboBoxStyle.DropDownList;
			edit.Bounds = window;
			edit.Items.Clear();
			// "no" is index 0 and "yes" is index 1. BoolSelectedIndexChanged reads index 1 as
			// true.
			edit.Items.AddRange(new object[] {"no", "yes"});
			// The current value shows as selected only if AsString matches one of the two items.
			edit.Text = item.AsString;
			edit.Parent = m_rightPanel;

			edit.LostFocus += new EventHandler(BoolEditLostFocus);
			edit.Visible = true;
			edit.Focus();
		}

		/// <summary>
		/// Handles unregistering events and updating data when an edit control
		/// loses the focus
		/// </summary>
		/// <param name="sender">The edit control that lost the focus</param>
		/// <param name="e">Event data</param>
		private void BoolEditLostFocus(object sender, EventArgs e)
		{
			ComboBox edit = sender as ComboBox;

			edit.LostFocus -= new EventHandler(BoolEditLostFocus);
			m_baseControl.FinishEdit(edit);
		}

		/// <summary>
		/// Handles the change messaging for the bool edit.
		/// </summary>
		private void BoolSelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox control = sender as ComboBox;
			PropBoolItem pb = (PropBoolItem)control.Tag;
		
			pb.SetValue((control.SelectedIndex == 1),true);
			m_baseControl.FinishEdit(control);
			m_rightPanel.Refresh();
		}
		#endregion Bool Edit

		#region Enum Edit
		/// <summary>
		/// Handles all events involved in editing an enum
		/// </summary>
		/// <param name="item">The item to be edited</param>
		/// <param name="window">Location and size of the edit window</param>
		private void HandleEnumEdit(PropEditBase item,Rectangle window)
		{
			ComboBox edit = m_baseControl.ListControl;
			edit.Visible = false;
			m_baseControl.EditControl.Visible = false;
			edit.Tag = item;
			edit.DropDownStyle = ComboBoxStyle.DropDownList;
			edit.Bounds = window;

			PropEnumItem pe = (PropEnumItem)item;
			edit.Items.Clear();
			edit.Items.AddRange(pe.Names);
			// pe.Index must be -1 or a valid position in Names, or setting SelectedIndex throws.
			edit.SelectedIndex = pe.Index;
			edit.Parent = m_rightPanel;

			edit.LostFocus += new EventHandler(EnumEditLostFocus);
			edit.Visible = true;
			edit.Focus();
		}

		/// <summary>
		/// Handles unregistering events and updating data when an edit control
		/// loses the focus
		/// </summary>
		/// <param name="sender">The edit control that lost the focus</param>
		/// <param name="e">Event data</param>
		private void EnumEditLostFocus(object sender, EventArgs e)
		{
			Control edit = sender as Control;

			edit.LostFocus -= new EventHandler(EnumEditLostFocus);

			m_baseControl.FinishEdit(edit);
		}
		#endregion Enum Edit

		#endregion Editing support

		#region Panel resizing handlers
		/// <summary>
		/// Normal means no resize. Armed means the cursor is over the split edge. Active means the
		/// left button was pressed while armed, and dragging resizes until the button is released.
		/// </summary>
		private enum ResizeState
		{
			Normal,
			Armed,
			Active
		};

		private void DoMouseDown(object sender, MouseEventArgs e)
		{
			Control ctl = sender as Control;

			// Every button reports the click to the base control before the checks below.
			m_baseControl.DefocusControl(ctl.PointToScreen(new Point(e.X,e.Y)));

			if ((e.Button & MouseButtons.Left) == 0)
				return;

			// An armed click starts a resize instead of a value edit.
			if(m_resizeState == ResizeState.Armed)
			{
				m_resizeState = ResizeState.Active;
				this.Cursor = Cursors.SizeWE;
				return;
			}

			// Freeze blocks value edits but not resizing, which is checked before this line.
			if(m_baseControl.Freeze)
				return;

			if(ctl == m_rightPanel)
				DetectValueSelect(new Point(e.X,e.Y));
		}

		private void DoMouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == 0)
				return;

			// Any left-button release ends an armed or active resize.
			m_resizeState = ResizeState.Normal;
			this.Cursor = Cursors.Default;
		}

		private void DoMouseLeave(object sender, EventArgs e)
		{
			if(sender != m_leftPanel)
				return;

			// Turn off the size cursor if moved away without clicking
			if(m_resizeState == ResizeState.Armed)
			{
				m_resizeState = ResizeState.Normal;
				this.Cursor = Cursors.Default;
			}
		}

		private void DoMouseMove(object sender, MouseEventArgs e)
		{
			// Determine if the cursor is in a position to be resizing.  This will
			// not be the case if mouse is down
			if(sender == m_leftPanel)
			{
				// The resize zone is the system drag width at the panel's right edge. With a width
				// of 120 and a drag width of 4, X from 116 arms it.
				if(e.X >= m_leftPanel.Width  - SystemInformation.DragSize.Width)
				{
					// In resize zone
					if(m_resizeState == ResizeState.Normal)
					{
						m_resizeState = ResizeState.Armed;
						this.Cursor = Cursors.VSplit;
					}
				}
				else
				{
					// Outside resize zone
					if(m_resizeState == ResizeState.Armed)
					{
						m_resizeState = ResizeState.Normal;
						this.Cursor = Cursors.Default;
					}
				}
			}

			// Handle resize if required
			if(sender == m_leftPanel && m_resizeState == ResizeState.Active)
			{
				// Compute resize bounds.  Each column keeps at least two font
				// heights of width
				int newWidth = e.X + 1;
				int minWidth = this.Font.Height * 2;
				// The left panel holds the mouse capture from the button press, so moves keep
				// arriving even past its edge. With Font.Height 13 and a content width of 300,
				// widths 27 to 273 are accepted and others are ignored.
				if((newWidth > minWidth) && (newWidth < (m_contentPanel.Width - minWidth)))
				{
					// The new width is passed to the base control rather than set on this panel.
					m_baseControl.LeftPanelWidth = newWidth;
				}
			}
		}
		#endregion Panel resizing handlers

		#region Internal properties
		/// <summary>
		/// Indicates the number of properties currently displayed
		/// </summary>
		internal int Count
		{
			get	{	return m_itemCount;	}
		}

		/// <summary>
		/// Gets or sets the length of the left panel, which is also the
		/// left edge of the right panel;
		/// </summary>
		internal int LeftPanelWidth
		{
			get
			{
				// m_leftPanel is null until the first AddProperty, so this getter needs at least
				// one property.
				return m_leftPanel.Width;
			}
			set
			{
				if(m_leftPanel == null)
					return;

				// The setter clamps to one font height from either side, which is looser than the
				// two font heights the drag enforces. With Font.Height 13 and a content width of
				// 300, 5 becomes 13 and 295 becomes 287.
				if(value < this.Font.Height)
					m_leftPanel.Width = this.Font.Height;
				else if(value > (m_contentPanel.Width - this.Font.Height))
					m_leftPanel.Width = m_contentPanel.Width - this.Font.Height;
				else
					m_leftPanel.Width = value;
			}
		}
		#endregion Internal properties

		#region Private data
		private int focusCount;  // For comboboxes, which sends two lost focus messages

		private Label m_label;
		private Panel m_contentPanel;
		private Panel m_leftPanel;
		private Panel m_rightPanel;
		private int m_itemBaseIndex;
		private int m_itemCount;
		private int m_height = 0;
		private int m_fontHeight;
		private ResizeState m_resizeState = ResizeState.Normal;
		private PropDataCollection m_collection;
		private PropControl m_baseControl;
		#endregion Private data

	}

	/// <summary>
	/// Bold label for the heading of a category, docked to the top.
	/// </summary>
	internal class CategoryLabel : Label
	{
		internal CategoryLabel(string content, Font font)
		{
			this.Text = content;
			this.BackColor = SystemColors.Control;
			this.ForeColor = SystemColors.ControlText;
			this.Font = new Font(font,FontStyle.Bold);
			this.Dock = DockStyle.Top;
			// The height follows the bold font so the text fits.
			this.Height = this.Font.Height;
		}
	}
}
