/*
 * Tests the status view inside a host form through its public members. It checks that lines are
 * trimmed to the configured count, that focus returns on activation, and that the log file is
 * written only when an option allows it. Each test hosts the view in a panel via OpenView and uses
 * Lines to reach the view's list box, reading its items or giving it focus. The line limit and the
 * log option are static Configuration values shared with other tests, so the tests set them
 * explicitly.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Welvitor.Tests
{
	public class StatusViewTests
	{
		// the status view in a pane of its own, as the host gives it
		private static StatusView OpenView(Form host)
		{
			Panel pane = new Panel();
			pane.Size = new System.Drawing.Size(400, 200);
			host.Controls.Add(pane);
			host.CreateControl();
			StatusView view = new StatusView(pane.Handle);
			view.Visible = true;
			return view;
		}

		private static ListBox Lines(StatusView view)
		{
			// returns the first ListBox among the view's direct child controls, or null if there
			// is none; the tests use the result without checking it.
			foreach(Control control in view.Controls)
			{
				if(control is ListBox)
					return (ListBox)control;
			}
			return null;
		}

		[Fact]
		public void ViewKeepsTheNewestLinesUpToTheNumberSet()
		{
			Form host = new Form();
			StatusView view = OpenView(host);
			Configuration.StatusView.NumberOfLines = 100;
			for(int i = 1; i <= 130; i++)
			{
				view.AddLine("line " + i);
			}
			// the shared limit is set back before the asserts, so a failing assert cannot leave it
			// at 100 for other tests.
			Configuration.StatusView.NumberOfLines = 1000;

			ListBox lines = Lines(view);
			Assert.Equal(100, lines.Items.Count);
			Assert.Equal("line 31", lines.Items[0]);
			Assert.Equal("line 130", lines.Items[99]);
			view.Clear();
			Assert.Empty(lines.Items);
			host.Dispose();
		}

		[Fact]
		public void ActivationGivesTheFocusBackToTheViewsControl()
		{
			Form host = new Form();
			TextBox other = new TextBox();
			host.Controls.Add(other);
			StatusView view = OpenView(host);
			host.Show();
			ListBox lines = Lines(view);
			lines.Focus();
			// a WM_ACTIVATE wParam of zero is WA_INACTIVE, which deactivates the view.
			Message message = Message.Create(view.Handle, WinAPI.Constants.WM_ACTIVATE, IntPtr.Zero, IntPtr.Zero);
			WinAPI.SendMessage(ref message);
			other.Focus();
			Assert.False(lines.Focused);

			// a wParam of 1 is WA_ACTIVE; the view must now give the focus back to its list box,
			// which lost it to the text box.
			message = Message.Create(view.Handle, WinAPI.Constants.WM_ACTIVATE, (IntPtr)1, IntPtr.Zero);
			WinAPI.SendMessage(ref message);
			Assert.True(lines.Focused);
			host.Dispose();
		}

		[Fact]
		public void StatusLogIsWrittenOnlyWhenOptionsSaySo()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// the log is expected beside the output file, named from the output's base name plus
			// "_status.txt".
			Configuration.FilePathInfo.AssignOutput(Path.Combine(folder, "drive.wdt"));
			string log = Path.Combine(folder, "drive_status.txt");
			Form host = new Form();
			StatusView view = OpenView(host);

			// with logging off, a whole start, add and stop cycle must create no file at all.
			Configuration.StatusView.CreateLogFile = false;
			view.StartRecord();
			view.AddLine("not logged");
			view.StopRecord();
			Assert.False(File.Exists(log));

			Configuration.StatusView.CreateLogFile = true;
			view.StartRecord();
			view.AddLine("HTTP_TEST,OK,Home");
			view.StopRecord();
			// a line added after StopRecord must not reach the log, which holds just the recorded
			// line and a trailing newline.
			view.AddLine("after the recording");
			Assert.Equal("HTTP_TEST,OK,Home" + Environment.NewLine, File.ReadAllText(log));
			host.Dispose();
			Directory.Delete(folder, true);
		}
	}
}
