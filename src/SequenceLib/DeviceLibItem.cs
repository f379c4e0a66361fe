/*
 * Builds the property template for a device entry in System mode, which TestLibrary.Open leaves
 * out of its user test lists. It starts with the standard Name, Active, RunTimes and WaitTime
 * block under a category named by the id, followed by connection and dial-up settings.
 */
using System;

using Welvitor.Sequencer;


namespace Welvitor.SequenceLib
{
	/// <summary>
	/// Metadata entry for test sequence within the library.
	/// </summary>
	public class DeviceLibItem : LibItem
	{
        public DeviceLibItem(SequenceLibrary parent, string id, string version)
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

            AddCategory("Connection");
            AddBoolProperty("DialupAdapter", "Dialup Adapter", "Set to select dialup adapter, else NIC adapter", true);
            // Both choice arrays are null, so the enum gets no choices and no current value,
            // because SetValue is only called when names is non-null.
            AddEnumProperty("Interface", "Network-dialup interface", "Select network or dialup adapter", null, null, "");

            AddCategory("Dialup Properties");
            AddStringProperty("PhoneNumber", "Number to Dial", "Dialup number to access the network", "", ValidPropDataTypes.String);
            AddStringProperty("Username", "Username", "Username to login to service provider's network", "", ValidPropDataTypes.String);
            // Typed as Password, so PropStringItem.AsString shows "*****" for any non-empty value.
            AddStringProperty("Password", "Password", "Password to login to service provider's network", "", ValidPropDataTypes.Password);
            // Timeout starts at 30 and must be at least 1; Retries below starts at 0 with a
            // minimum of 0.
            AddIntegerProperty("Timeout", "Timeout [seconds]", "Timeout in seconds between each connection stage", 30, 1, int.MaxValue - 1, false, false, 0);
            AddIntegerProperty("Retries", "Number of connection retries", "Number of retries allowed to create connection", 0, 0, int.MaxValue - 1, false, false, 0);
            AddBoolProperty("CloseConnection", "Close connection on series end", "Hang up at end of series?", true);
        }


	}
}
