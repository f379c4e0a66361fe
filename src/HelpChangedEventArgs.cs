/*
 * Defines the delegate and argument type for help-change notifications, pairing the control that
 * became current with its help topic. MdiPropertyForm uses them to move the help keyword to that
 * control.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Welvitor
{
	public delegate void HelpChangedEvent(object sender, HelpChangedEventArgs e);

	/// <summary>
	/// Carries the control and help topic that became current
	/// </summary>
	[ComVisible(false)]
	public class HelpChangedEventArgs
	{
		private string topic;
		private Control control = null;

		public HelpChangedEventArgs(Control control, string topic)
		{
			this.control = control;
			this.topic = topic;
		}

		public Control MyControl
		{
			get
			{
				return control;
			}
		}

		public string Topic
		{
			get
			{
				return topic;
			}
		}
	}
}
