/*
 * Library entry for a user test. Every item gets a category named by its id, plus name and active
 * properties. Internal-mode items with one of three known ids also get integer properties. Other
 * ids and other modes get only the common properties, and the command line is a plain settable
 * reference.
 */
using System;
using System.Windows.Forms;
using Welvitor.Sequencer;

namespace Welvitor.SequenceLib
{
    public class UserLibItem : LibItem
	{
		private CommandLine commandLine = null;

		public UserLibItem(SequenceLibrary parent, string id, string version, TestExeMode mode) : base(parent, id, version, mode)
		{
			AddCategory(id);
			AddStringProperty(s_nameVar,	Parent.NameLabel, Parent.NameTooltip, id, ValidPropDataTypes.String);
			AddBoolProperty(s_activeVar,	Parent.ActiveLabel, Parent.ActiveTooltip, true);

			if(mode == TestExeMode.Internal) 
            {
				switch (id)
				{
					case "WAIT_TIMER":
						AddCategory(s_generalCategory);
						// Wait values range from 0 to Int32.MaxValue - 1, while run times start at
						// 1 and allow Int32.MaxValue. Only WAIT_TIMER adds a second category
						// before its property.
						AddIntegerProperty(s_waitVar,	"Duration (seconds)", parent.WaitTooltip, 0, 0, Int32.MaxValue - 1, false);
						break;
					case "DIALUP_TEST":
						AddIntegerProperty(s_runtimesVar, Parent.RunTimesLabel, Parent.RunTimesTooltip, 1, 1, Int32.MaxValue, true);			
						AddIntegerProperty(s_waitVar,	parent.WaitLabel, Parent.WaitTooltip, 0, 0, Int32.MaxValue - 1, false);
						break;
					case "DISCONNECT_TEST":
						AddIntegerProperty(s_waitVar,	Parent.WaitLabel, Parent.WaitTooltip, 0, 0, Int32.MaxValue - 1, false);
						break;
				}
			}
		}

		public CommandLine CommandLine
		{
			set
			{
				commandLine = value;
			}
			get
			{
				return commandLine;
			}
		}
	}
}
