/*
 * Tests how the sequence tree view and the property view work together through DSASequencer. The
 * first test opens both views into host panels and uses reflection to read the forms held in
 * SystemViewManager's private fields. It checks that selecting a node shows that node's property
 * list, and that a new sequence clears the selection and empties the grid. It then checks that
 * disposing the views removes them from the static SessionStateChanged event. The second test
 * drives a PropControl by invoking protected mouse and key handlers by reflection, and checks that
 * a click on the next row commits the open edit.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Welvitor.Controls;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Xunit;

namespace Welvitor.Tests
{
	public class SystemViewTests
	{
		// a view that the manager opened in the host's pane
		private static object View(string name)
		{
			// reads a private instance field of the manager held by Core, by name; the result is
			// null once the manager has cleared that field.
			FieldInfo field = typeof(SystemViewManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			return field.GetValue(Core.SystemViewManager);
		}

		[Fact]
		public void PropertyViewFollowsTheNewSequence()
		{
			DSASequencer sequencer = new DSASequencer();
			sequencer.NewSequence();
			Form host = new Form();
			Panel treePane = new Panel();
			Panel propertyPane = new Panel();
			host.Controls.Add(treePane);
			host.Controls.Add(propertyPane);
			host.Show();
			sequencer.CreateSequenceView(treePane.Handle, IntPtr.Zero, 0, 0);
			sequencer.CreatePropertyView(propertyPane.Handle);
			MdiSystemForm sequenceView = (MdiSystemForm)View("systemForm");
			MdiPropertyForm propertyView = (MdiPropertyForm)View("propertyForm");
			TreeControl tree = sequenceView.SequencerControl.Tree;
			PropControl properties = propertyView.PropControl;

			// the test takes the first node under the root of a new sequence as a TestItem.
			TestItem old = (TestItem)Core.ActiveSequence.Root.Nodes[0];
			tree.SelectedNode = old;
			Assert.Same(old.PropertyList, properties.PropDataList);
			// the first category control in the private m_catList array is kept so the test can
			// check that it is disposed once the grid empties.
			Control category = (Control)((Array)Field(properties, "m_catList")).GetValue(0);

			// replacing the active sequence must drop the old selection in the tree and in the
			// sequence, and must empty the grid.
			sequencer.NewSequence();
			Assert.Null(tree.SelectedNode);
			Assert.Null(Core.ActiveSequence.SelectedNode);
			Assert.Null(properties.PropDataList);
			Assert.True(category.IsDisposed);

			// the views close as the host's panes go, then the panes, and no session state change reaches them
			propertyView.Dispose();
			sequenceView.Dispose();
			Assert.Null(View("systemForm"));
			host.Dispose();
			// SessionStateChanged is read as a private static field, and every handler still on it
			// is checked, so neither disposed view nor its sequencer control is still subscribed.
			Delegate changed = (Delegate)typeof(SessionState).GetField("SessionStateChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			foreach(Delegate handler in changed.GetInvocationList())
			{
				Assert.NotSame(propertyView, handler.Target);
				Assert.NotSame(sequenceView.SequencerControl, handler.Target);
			}
		}

		private static object Field(object owner, string name)
		{
			// reads a private instance field by name from the runtime type of owner.
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		[Fact]
		public void ClickOnTheNextRowEndsTheEditOfTheRowAbove()
		{
			new DSASequencer().NewSequence();
			PropDataCollection list = new UserTestNode(Core.ActiveSequence, Core.SequencerLibrary["HTTP_TEST"], true).PropertyList;
			Form host = new Form();
			PropControl properties = new PropControl();
			host.Controls.Add(properties);
			properties.PropDataList = list;
			host.Show();
			// element 1 of m_catList is the second category, and its m_rightPanel holds the value
			// cells that receive the clicks.
			Control values = (Control)Field(((Array)Field(properties, "m_catList")).GetValue(1), "m_rightPanel");
			MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			// rows are EditHeight plus one pixel apart, so y = row + 5 falls in the second row and
			// 2 * row + 5 in the third; with an EditHeight of 20, the clicks land at y 26 and 47.
			int row = properties.EditHeight + 1;

			// the second row of the category is WaitTime, the third Url
			mouseDown.Invoke(values, new object[] {new MouseEventArgs(MouseButtons.Left, 1, 10, row + 5, 0)});
			properties.EditControl.Text = "7";
			mouseDown.Invoke(values, new object[] {new MouseEventArgs(MouseButtons.Left, 1, 10, 2 * row + 5, 0)});

			// the click on Url committed "7" to WaitTime and moved the edit control to Url, whose
			// property it now holds in Tag.
			Assert.Equal("7", list["WaitTime"].ToString());
			Assert.Same(list["Url"], properties.EditControl.Tag);
			KeyPressEventArgs key = new KeyPressEventArgs('-');
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(properties.EditControl, new object[] {key});
			// the '-' key is not handled, which shows that no number filter is left on the edit
			// control.
			Assert.False(key.Handled);		// the number edit's key filter ended with its edit
			host.Dispose();
		}
	}
}
