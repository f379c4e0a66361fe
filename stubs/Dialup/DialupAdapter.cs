// Stand-in for the dial-up adapter device (the modems the probe dials out on).
// It lists two made-up adapters and keeps which of them are connected;
// a dial with no number, or on an adapter it does not list, fails.
using System;
using System.Collections;

namespace Welvitor.Sequencer
{
	internal class DialupAdapter
	{
		private static string[] adapters = new string[] {"Modem COM1", "Modem COM2"};
		private Hashtable connected = new Hashtable();	// adapter -> number dialled

		internal string[] Adapters
		{
			get { return adapters; }
		}

		internal bool Dial(string adapter, string number, string username, string password, int timeout)
		{
			if(number == null || number.Length == 0 || Array.IndexOf(adapters, adapter) < 0)
				return false;

			lock(connected)
			{
				connected[adapter] = number;
			}
			return true;
		}

		internal void HangUp(string adapter)
		{
			lock(connected)
			{
				connected.Remove(adapter);
			}
		}
	}
}
