/*
 * Stands in for Win32 window calls by finding the WinForms Control that owns a handle with
 * Control.FromHandle and working on that control. GetClientRect copies the control's client
 * rectangle. SendMessage runs the message through the control's WindowTarget on the calling thread
 * and returns its Result. PostMessage queues the same delivery on the control's thread with
 * BeginInvoke and returns at once. A handle no control owns gives false or IntPtr.Zero.
 */
using System;
using System.Windows.Forms;

namespace Welvitor
{
	/// <summary>
	/// The few Win32 window calls the views make. There is no user32 here, so
	/// each goes through the WinForms control that owns the handle.
	/// </summary>
	internal class WinAPI
	{
		internal class Constants
		{
			internal const int WM_DESTROY		= 0x0002;
			internal const int WM_SIZE			= 0x0005;
			internal const int WM_ACTIVATE		= 0x0006;
			internal const int WM_SETFOCUS		= 0x0007;
			internal const int WM_ERASEBKGND	= 0x0014;
			internal const int WM_MOUSEACTIVATE	= 0x0021;
			internal const int WM_NCPAINT		= 0x0085;
			internal const int WM_KEYDOWN		= 0x0100;
			internal const int WM_KEYUP			= 0x0101;
			internal const int WM_CHAR			= 0x0102;
		}

		internal class Structs
		{
			internal struct RECT
			{
				internal int left;
				internal int top;
				internal int right;
				internal int bottom;
			}
		}

		/// <summary>
		/// Carries a posted message until the owner's thread delivers it
		/// </summary>
		private class PostedMessage
		{
			private Control target;
			private Message message;

			/// <summary>
			/// Message is a struct, so the constructor keeps its own copy, and anything Deliver's
			/// handler writes into it stays in this wrapper.
			/// </summary>
			internal PostedMessage(Control target, Message message)
			{
				this.target = target;
				this.message = message;
			}

			internal void Deliver()
			{
				target.WindowTarget.OnMessage(ref message);
			}
		}

		internal static bool GetClientRect(IntPtr hWnd, ref Structs.RECT rect)
		{
			Control control = Control.FromHandle(hWnd);
			if(control == null)
				return false;

			System.Drawing.Rectangle client = control.ClientRectangle;
			rect.left = client.Left;
			rect.top = client.Top;
			rect.right = client.Right;
			rect.bottom = client.Bottom;
			return true;
		}

		internal static bool PostMessage(ref Message m)
		{
			Control control = Control.FromHandle(m.HWnd);
			if(control == null)
				return false;

			// The caller never sees m.Result here, because the message is handled later on the
			// control's thread, as a posted message is.
			control.BeginInvoke(new MethodInvoker(new PostedMessage(control, m).Deliver));
			return true;
		}

		internal static IntPtr SendMessage(ref Message m)
		{
			Control control = Control.FromHandle(m.HWnd);
			if(control == null)
				return IntPtr.Zero;

			control.WindowTarget.OnMessage(ref m);
			return m.Result;
		}
	}
}
