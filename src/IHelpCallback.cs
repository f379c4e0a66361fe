/*
 * Contract for objects that expose a help file and help ID and raise HelpChanged.
 */
namespace Welvitor
{
	internal interface IHelpCallback
	{
		event HelpChangedEvent HelpChanged;

		string HelpFile
		{
			get;
			set;
		}

		string HelpID
		{
			get;
			set;
		}
	}
}
