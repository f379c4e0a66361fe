/*
 * Keeps the host window handle and two command message IDs handed over by Core.Initialize. It
 * posts those messages to the host to ask it to open its property panel or status view. Until
 * AssignParentInfo runs, the handle and both IDs are zero.
 */
using System;
using System.Windows.Forms;

namespace Welvitor
{
	/// <summary>
	/// Summary description for WelvitorInterop.
	/// </summary>
	/// 
	internal class WelvitorInterop
	{
		private static IntPtr _postBack = IntPtr.Zero;
		private static int _openProperties = 0;
		private static int _openStatus = 0;

		internal static void ShowPropertyPanel()
		{
			Message postMessage = new Message();
			postMessage.HWnd = _postBack;
			postMessage.Msg = _openProperties;

			// The message carries only the command ID; WParam and LParam stay at their default of
			// zero.
			WinAPI.PostMessage(ref postMessage);
		}	// End ShowPropertyPanel

		internal static void ShowStatusView()
		{
			Message postMessage = new Message();
			postMessage.HWnd = _postBack;
			postMessage.Msg = _openStatus;

			WinAPI.PostMessage(ref postMessage);
		}

		internal static void AssignParentInfo(IntPtr postBack, int openProperties, int openStatus)
		{
			_postBack = postBack;
			_openProperties = openProperties;
			_openStatus = openStatus;
		}

		internal static IntPtr PostBack
		{
			get
			{
				return _postBack;
			}
		}	// End PostBack

		internal static int OpenPropertiesCommand
		{
			get
			{
				return _openProperties;
			}
		}	// End OpenPropertiesCommand

		internal static int OpenStatusCommand
		{
			get
			{
				return _openStatus;
			}
		}	// End OpenStatusCommand
	}	// End WelvitorInterop
}
