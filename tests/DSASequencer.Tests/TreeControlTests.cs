/*
 * Tests TreeControl's moving, renaming, pasting and model checking on the tree of a fresh
 * sequence. xUnit runs the constructor again for each test. It creates a new sequence, attaches
 * its root and images to a new TreeControl, counts OnDirty raises in dirty, and keeps the root's
 * first node as the model. Device and UserTest build nodes from library entries, which the tests
 * hang under the model. The dirty count checks that only accepted changes raise OnDirty, while
 * refused ones leave the tree and the count unchanged.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Welvitor.Controls;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Xunit;

namespace Welvitor.Tests
{
	public class TreeControlTests
	{
		private TreeControl tree;
		private SequenceTest sequence;
		private TestItem model;
		/// <summary>
		/// starts at zero for each test, because each test gets a new instance.
		/// </summary>
		private int dirty = 0;

		public TreeControlTests()
		{
			new DSASequencer().NewSequence();
			sequence = Core.ActiveSequence;
			tree = new TreeControl();
			tree.CreateControl();
			tree.AttachTree(sequence.Root, sequence.Images);
			tree.OnDirty += new EventHandler(TreeDirty);
			model = (TestItem)sequence.Root.Nodes[0];
		}

		private void TreeDirty(object sender, EventArgs e)
		{
			dirty++;
		}

		private TestItem Device()
		{
			return new DeviceNode(sequence, Core.SequencerLibrary["DEVICE_NODE"], true);
		}

		private TestItem UserTest()
		{
			// uses the first id in FullUserList, so the library must hold at least one user test.
			string id = Core.SequencerLibrary.FullUserList[0];
			return new UserTestNode(sequence, Core.SequencerLibrary[id], true);
		}

		[Fact]
		public void DropFollowsTheTargetsRule()
		{
			TestItem first = Device();
			TestItem second = Device();
			TestItem test = UserTest();
			model.Nodes.Add(first);
			model.Nodes.Add(second);

			// DeviceNode on a ModelNode: its last child
			Assert.True(tree.MoveNode(first, model));
			Assert.Same(first, model.Nodes[1]);
			// DeviceNode on a DeviceNode: right after it
			Assert.True(tree.MoveNode(first, second));
			Assert.Same(first, model.Nodes[1]);
			Assert.Same(first, tree.SelectedNode);
			Assert.Equal(2, dirty);

			// Refused: a model on a test, a parallel sequence into its own test
			TestItem parallel = new ParallelNode(sequence, Core.SequencerLibrary["PARALLEL_SEQUENCE"], true);
			parallel.Nodes.Add(test);
			first.Nodes.Add(parallel);
			// both refused moves change nothing: parallel stays the parent of test, and dirty
			// stays at 2.
			Assert.False(tree.MoveNode(model, test));
			Assert.False(tree.MoveNode(parallel, test));
			Assert.Same(parallel, test.Parent);
			Assert.Equal(2, dirty);
		}

		[Fact]
		public void CheckingAModelUnchecksTheActiveOne()
		{
			TestItem other = new ModelNode(sequence, Core.SequencerLibrary["SERVICE_MODEL"], false);
			sequence.Root.Nodes.Add(other);
			// model is checked first so that it is the active model when other is checked.
			model.Checked = true;

			other.Checked = true;

			Assert.False(model.Checked);
			// each model's Checked state is mirrored in its Active property.
			Assert.Equal(false, model.PropertyList["Active"].Value);
			Assert.Equal(true, other.PropertyList["Active"].Value);
		}

		[Fact]
		public void EmptyOrDuplicateLabelIsRefused()
		{
			TestItem first = Device();
			TestItem second = Device();
			model.Nodes.Add(first);
			model.Nodes.Add(second);
			// with UniqueLabel on, an empty name and first's label are refused; a new name is
			// accepted and written to the Name property as well.
			tree.UniqueLabel = true;

			Assert.False(tree.RenameNode(second, ""));
			Assert.False(tree.RenameNode(second, first.Text));
			Assert.True(tree.RenameNode(second, "Dial"));
			Assert.Equal("Dial", second.Text);
			Assert.Equal("Dial", second.PropertyList["Name"].Value);
		}

		[Fact]
		public void ClickInTheTreeTakesTheKeyboardFromAnOpenEdit()
		{
			Form host = new Form();
			TextBox edit = new TextBox();
			host.Controls.Add(edit);
			host.Controls.Add(tree);
			host.Show();
			edit.Focus();
			Assert.True(edit.Focused);

			// the mouse-down that a click in the tree raises
			Rectangle bounds = model.Bounds;
			MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			// OnMouseDown is protected, so it is invoked directly 2 pixels inside the top-left
			// corner of the model's row.
			mouseDown.Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + 2, 0) });
			Assert.True(tree.Focused);
			Assert.False(edit.Focused);
			host.Dispose();
		}

		[Fact]
		public void PasteFollowsCanMoveNode()
		{
			TestItem device = Device();
			TestItem test = UserTest();
			model.Nodes.Add(device);
			device.Nodes.Add(test);
			tree.CopyNode(device);

			// the paste follows the move rule: onto test it is refused, and onto the model it adds
			// a new DeviceNode with its copied child as the last node, selects it and raises
			// OnDirty once.
			Assert.False(tree.PasteNode(test));
			Assert.True(tree.PasteNode(model));
			Assert.Equal(2, model.Nodes.Count);
			TestItem copy = (TestItem)model.Nodes[1];
			Assert.IsType<DeviceNode>(copy);
			Assert.NotSame(device, copy);
			Assert.Single(copy.Nodes);
			Assert.Same(copy, tree.SelectedNode);
			Assert.Equal(1, dirty);
		}
	}
}
