/*
 * Builds the property template for a device-free entry in System mode: a category named by the id,
 * then Name defaulting to the id, Active true, RunTimes 1 within 1 to Int32.MaxValue with infinity
 * allowed, and WaitTime 0 within 0 to int.MaxValue - 1.
 */
using System;

using Welvitor.Sequencer;

namespace Welvitor.SequenceLib
{
	/// <summary>
	/// Metadata entry for test sequence within the library.
	/// </summary>
	public class DeviceFreeLibItem : LibItem
	{
        public DeviceFreeLibItem(SequenceLibrary parent, string id, string version)
            : base(parent, id, version, TestExeMode.System)
		{
            AddCategory(id);
            AddStringProperty(s_nameVar, Parent.NameLabel, Parent.NameTooltip,
                                        id, ValidPropDataTypes.String);
            AddBoolProperty(s_activeVar, Parent.ActiveLabel, Parent.ActiveTooltip, true);
            AddIntegerProperty(s_runtimesVar, Parent.RunTimesLabel, Parent.RunTimesTooltip,
                                            1, 1, Int32.MaxValue, true, false, 0);
            AddIntegerProperty(s_waitVar, Parent.WaitLabel, Parent.WaitTooltip, 0, 
                                            0, int.MaxValue - 1, false, false, 0);
        }


	}
}
