/*
 * Builds the property template for a model entry in System mode. It starts with the standard Name,
 * Active, RunTimes and WaitTime block under a category named by the id, followed by a category of
 * measurement export settings, all entered as plain strings except the password.
 */
using System;

using Welvitor.Sequencer;
using Welvitor.DataBase;


namespace Welvitor.SequenceLib
{
	/// <summary>
	/// Metadata entry for test sequence within the library.
	/// </summary>
	public class ModelLibItem : LibItem
	{
        public ModelLibItem(SequenceLibrary parent, string id, string version)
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

            AddCategory("QOS Manager Export Options");
            // Export is off by default, but the remaining export fields are still added with their
            // own defaults.
            AddBoolProperty("FH_Export", "Export to QOS manager", "Check to export measurements to Firehunter DM", false);
            AddStringProperty("LAN_IP_Address", "Local LAN IP Address", "LAN IP Address of the probe machine through which measurements will be sent", "0.0.0.0", ValidPropDataTypes.String);
            AddStringProperty("FH_Host", "QOS manager DMS host site", "Site name or IP address of the host where Firehunter DMS resides", "0.0.0.0", ValidPropDataTypes.String);
            AddStringProperty("FH_Username", "Username for FTP login", "Username to access the FTP service in the DM", "", ValidPropDataTypes.String);
            // Only the FTP password uses the Password type, so AsString masks it while the
            // username stays readable.
            AddStringProperty("FH_Password", "Password for FTP login", "Password to login to the FTP service of the DMS", "", ValidPropDataTypes.Password);
            AddStringProperty("FH_Directory", "Directory of FTP server", "Specificy the folder in the DMS where measurements are to be uploaded", "measurements", ValidPropDataTypes.String);
            // The prefix defaults to "wams"; the upload folder above defaults to "measurements".
            AddStringProperty("FH_Export_Prefix", "Prefix for QOS manager Export", "This Prefix is used to identify the probe location. This prefix along with the specific test name should be specified at the Firehunter DMS", "wams", ValidPropDataTypes.String);                  
        }
	}
}
