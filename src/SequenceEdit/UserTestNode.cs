/*
 * Tree node for a user test. It takes its text and command line from a library entry and marks
 * itself deletable, editable and with properties. It decides which nodes may be dropped before it
 * and which insert menu it offers, depending on whether it sits inside a ParallelNode.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Welvitor;
using Welvitor.SequenceLib;
using Welvitor.Controls;
using Welvitor.Sequencer;

namespace Welvitor.SequenceEdit
{
    /// <summary>
    /// Tree node representing a user test within a sequence.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class UserTestNode : TestItem
    {
        private CommandLine commandLine = null;

        public UserTestNode()
            : base()
        {
        }

        /// <summary>
        /// libEntry must be a UserLibItem, because its CommandLine is read through an as-cast.
        /// </summary>
        internal UserTestNode(SequenceTest parent, LibItem libEntry, bool active)
            : base(parent, libEntry, active)
        {
            Text = libEntry.Id;
            CanDelete = true;
            Editable = true;
            HasProperties = true;
            commandLine = (libEntry as UserLibItem).CommandLine;
        }

        public override ContextMenu ActiveContextMenu()
        {
            ContextMenu menu = new ContextMenu();
            menu.MenuItems.Add("Insert");
            Menu.MenuItemCollection subMenu = menu.MenuItems[0].MenuItems;
            // Inside a parallel node no further parallel sequence is offered, so the insert list
            // leaves out that entry and its separator.
            bool isParallel = Parent is ParallelNode;
            if (!isParallel)
            {
                subMenu.Add(TestParent.CreateMenuItem("PARALLEL_SEQUENCE", false));
                subMenu.Add("-");
            }
            TestParent.AppendUserMenuList(subMenu, false, isParallel);
            menu.MenuItems.Add("-");
            menu.MenuItems.Add(GetActiveMenuItem());
            return menu;
        }

        /// <summary>
        /// A user test may move before a node that is outside a parallel group; inside one, it may
        /// move only if its own library entry allows parallel runs.
        /// </summary>
        public override MoveNodeBits CanMoveNode(TreeControlNode source)
        {
            if (source is UserTestNode)
            {
                bool isParallel = Parent is ParallelNode;
                if (! isParallel)
                    return MoveNodeBits.MoveBefore;

                if ((source as UserTestNode).LibraryEntry.ParallelAllowed)
                    return MoveNodeBits.MoveBefore;
            }
            if (source is ParallelNode)
            {
                // As a side effect of this check, an empty parallel node has its device-container
                // flag cleared, so it becomes movable; a non-empty device container is refused.
                ParallelNode node = source as ParallelNode;
                if (node.Nodes.Count == 0)
                    node.IsDeviceContainer = false;
                if (!node.IsDeviceContainer)
                    return MoveNodeBits.MoveBefore;
            }
            return MoveNodeBits.NoMove;
        }

        public override void CopySource(TreeControlNode src)
        {
            base.CopySource(src);
            // src is assumed to be a UserTestNode; the base copy runs first, then the command line
            // is taken from it.
            commandLine = (src as UserTestNode).CommandLine;
        }

        public CommandLine CommandLine
        {
            get { return commandLine; }
            set { commandLine = value; }
        }
    }
}
