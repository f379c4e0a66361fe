using System;
using System.IO;
using System.Windows.Forms;

namespace Welvitor
{
	/// <summary>
	/// The status view: the lines of the run, the oldest dropped past the
	/// configured number of lines, logged beside the output when recording
	/// </summary>
	internal class StatusView : MyMDIForm
	{
		private delegate void LineHandler(string line);

		private System.Windows.Forms.ListBox lineList;
		private StreamWriter logFile = null;

		internal StatusView(IntPtr wHandle) : base(wHandle)
		{
			lineList = new System.Windows.Forms.ListBox();

			this.SuspendLayout();

			// lineList
			lineList.Dock = System.Windows.Forms.DockStyle.Fill;
			lineList.HorizontalScrollbar = true;
			lineList.IntegralHeight = false;
			lineList.Name = "lineList";
			lineList.TabIndex = 1;
			Controls.Add(lineList);

			// StatusView
			Name = "StatusView";
			Text = "Status";

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Adds a line from any thread; it is shown on the view's own thread
		/// </summary>
		internal void AddLine(string line)
		{
			// BeginInvoke queues the call and returns at once, so worker threads never wait on the
			// UI; lines posted by one thread keep their order.
			if(InvokeRequired)
			{
				BeginInvoke(new LineHandler(AddLine), new object[] {line});
				return;
			}

			lineList.BeginUpdate();
			lineList.Items.Add(line);
			// Drops the oldest lines down to the configured count; a count of zero or less leaves
			// the list empty, even of the new line.
			while(lineList.Items.Count > Configuration.StatusView.NumberOfLines)
			{
				lineList.Items.RemoveAt(0);
			}
			lineList.TopIndex = lineList.Items.Count - 1;
			lineList.EndUpdate();

			// The log gets every line, also those already trimmed from the list.
			if(logFile != null)
			{
				logFile.WriteLine(line);
			}
		}

		internal void Clear()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(Clear));
				return;
			}

			lineList.Items.Clear();
		}

		/// <summary>
		/// Opens the status log beside the output when Options asks for it
		/// </summary>
		internal void StartRecord()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(StartRecord));
				return;
			}

			// Closing first means a second StartRecord never leaves an earlier writer open.
			CloseLog();
			if(!Configuration.StatusView.CreateLogFile || Configuration.FilePathInfo.OutputName == null)
				return;

			string fileName = Path.Combine(Configuration.FilePathInfo.OutputFolder, Configuration.FilePathInfo.OutputName + "_status.txt");
			logFile = new StreamWriter(fileName, false);
			logFile.AutoFlush = true;
		}

		internal void StopRecord()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(StopRecord));
				return;
			}

			CloseLog();
		}

		private void CloseLog()
		{
			if(logFile != null)
			{
				logFile.Close();
				logFile = null;
			}
		}

		protected override void OnClose()
		{
			CloseLog();
			base.OnClose();
		}
	}	// End StatusView
}
