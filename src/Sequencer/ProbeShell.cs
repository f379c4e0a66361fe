/*
 * Runs a tree of TestItem nodes on a background thread, either when the session turns to Playing
 * for the active probe or through Record. RunNode walks the checked nodes: plain nodes run their
 * children in order, parallel nodes run each checked child on its own thread, device nodes connect
 * first, and user tests start programs whose output lines go to log files, the status view and the
 * result outputs. Stop, Pause and Continue steer every thread through the stopping flag and two
 * events, and Stop kills the programs in the programs table. Bind must be called before session
 * changes reach the probe.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;

namespace Welvitor.Sequencer
{
	/// <summary>
	/// Runs a sequence tree: the probe that plays and records the tests
	/// </summary>
	internal class ProbeShell
	{
		private int probe;
		/// <summary>
		/// The root of the next run; ArmProbe sets it, and Play sets it to the active sequence's
		/// root.
		/// </summary>
		private TestItem armed = null;
		private Thread runThread = null;
		/// <summary>
		/// True only for runs started by Record; it decides whether output lines are saved through
		/// Core.DsaOutput.
		/// </summary>
		private bool recording = false;
		/// <summary>
		/// Read without a lock by the run thread, branch threads and output callbacks; volatile
		/// makes Stop's write visible to them.
		/// </summary>
		private volatile bool stopping = false;
		private string runFolder = null;			// absolute; the current folder changes during a run
		private string longitude = "";
		private string latitude = "";
		/// <summary>
		/// Set by Stop so a Wait in progress returns at once instead of finishing its step.
		/// </summary>
		private ManualResetEvent stopEvent = new ManualResetEvent(false);
		/// <summary>
		/// Every wait and every repetition blocks on this event, so Pause holds threads at their
		/// next check.
		/// </summary>
		private ManualResetEvent goEvent = new ManualResetEvent(true);	// reset while paused
		/// <summary>
		/// Its lock also serializes log appends and orders each program start against Stop's kill
		/// loop.
		/// </summary>
		private Hashtable programs = new Hashtable();	// running Process -> test id
		private DialupAdapter dialup = new DialupAdapter();

		internal ProbeShell(int probe)
		{
			this.probe = probe;
		}

		internal void Bind()
		{
			SessionState.SessionStateChanged += new SessionStateEventHandler(SessionStateChanged);
		}

		internal void Close()
		{
			SessionState.SessionStateChanged -= new SessionStateEventHandler(SessionStateChanged);
			Stop();
		}

		/// <summary>
		/// Starts a run only when no run thread exists and this probe is Core's active one; a
		/// Playing state during a run leaves that run alone.
		/// </summary>
		private void SessionStateChanged(SessionStateEventArgs e)
		{
			// Play; Continue after Pause also sets Playing
			if(e.State != SessionStates.Playing || runThread != null || Core.ActiveProbe != this)
				return;

			// Play always runs the whole active sequence without recording, replacing any root set
			// by ArmProbe.
			armed = Core.ActiveSequence.Root;
			recording = false;
			Start();
		}

		internal void ArmProbe(TestItem root)
		{
			armed = root;
		}

		/// <summary>
		/// Runs the root set by ArmProbe and records its results; armed must be set first.
		/// </summary>
		internal void Record()
		{
			recording = true;
			Start();
		}

		// Clears a previous stop or pause and takes the folder the tests run in
		private void Prepare()
		{
			stopping = false;
			stopEvent.Reset();
			goEvent.Set();
			runFolder = Directory.GetCurrentDirectory();
		}

		private void Start()
		{
			Prepare();
			runThread = new Thread(new ThreadStart(Run));
			// A background thread does not keep the process alive at exit.
			runThread.IsBackground = true;
			runThread.Start();
		}

		private void Run()
		{
			RunNode(armed);

			// the tree ran out by itself
			if(!stopping)
				Core.Stop();
		}

		internal void Stop()
		{
			stopping = true;
			// goEvent is set as well, so threads held by Pause wake up and see stopping.
			stopEvent.Set();
			goEvent.Set();

			lock(programs)
			{
				// Kill failures, such as a program that has already exited, are ignored.
				foreach(Process p in programs.Keys)
				{
					try
					{
						p.Kill();
					}
					catch
					{
					}
				}
			}

			// Core.Stop() comes back here on the run's own thread when the tree ends
			Thread t = runThread;
			// Branch threads are joined inside RunParallel, so joining the run thread waits for
			// them too; the run thread cannot join itself.
			if(t != null && t != Thread.CurrentThread)
				t.Join();
			runThread = null;
		}

		internal void Pause()
		{
			// Threads halt at their next goEvent check; programs already started keep running.
			goEvent.Reset();
		}

		internal void Continue()
		{
			goEvent.Set();
		}

		/// <summary>
		/// Runs the selected test once on the caller's thread, ignoring its Checked state, RunTimes
		/// and WaitTime; its lines go only to the status view. Core.ExecSingleComplete is called
		/// even when nothing ran.
		/// </summary>
		internal void ExecuteSingle()
		{
			UserTestNode node = Core.ActiveSequence.SelectedNode as UserTestNode;
			Prepare();
			if(node != null && Allowed(node))
				RunTest(node, true);
			Core.ExecSingleComplete();
		}

		/// <summary>
		/// Values substitutes these strings for the Longitude and Latitude names.
		/// </summary>
		internal void SetGPSPosition(string longitude, string latitude)
		{
			lock(this)
			{
				this.longitude = longitude;
				this.latitude = latitude;
			}
		}

		internal string[] DialupList
		{
			get { return dialup.Adapters; }
		}

		internal string[] NicList
		{
			get
			{
				NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
				string[] names = new string[nics.Length];
				for(int i = 0; i < nics.Length; i++)
				{
					names[i] = nics[i].Name;
				}
				return names;
			}
		}

		// Runs a checked node its RunTimes, waiting WaitTime after each run
		private void RunNode(TestItem node)
		{
			// An unchecked node skips its whole subtree.
			if(!node.Checked)
				return;

			UserTestNode test = node as UserTestNode;
			if(test != null && !Allowed(test))
				return;

			// RunTimes -1 means Infinite, and then only a stop ends the loop. Example: RunTimes 3
			// with WaitTime 2 runs the node three times with a 2000 ms wait after each run, the
			// last one included.
			int times = RunTimes(node);
			int wait = IntValue(node, LibItem.s_waitVar);
			// RunTest itself spends the wait timer's WaitTime, so it is not waited again after
			// each run.
			if(node.LibraryEntry.Id == "WAIT_TIMER")
				wait = 0;		// its WaitTime is its duration

			for(int i = 0; times < 0 || i < times; i++)
			{
				goEvent.WaitOne();
				if(stopping)
					return;

				// User tests run directly, parallel and device nodes have their own runners, and
				// any other node runs its children in order.
				if(test != null)
					RunTest(test, false);
				else if(node is ParallelNode)
					RunParallel(node);
				else if(node is DeviceNode)
					RunDevice((DeviceNode)node);
				else
					RunChildren(node);

				// A zero WaitTime still ends the loop on a stop, because Wait(0) returns false
				// when stopping is set.
				if(!Wait(wait * 1000))
					return;
			}
		}

		private void RunChildren(TestItem node)
		{
			foreach(TestItem child in node.Nodes)
			{
				// Stop is checked between children, and RunNode checks again at each repetition.
				if(stopping)
					return;
				RunNode(child);
			}
		}

		// One cycle: every checked child on a thread of its own, lasting at least RepeatDelay
		private void RunParallel(TestItem node)
		{
			// The delay still owed is RepeatDelay minus the time the branches took. Example:
			// RepeatDelay 10 with branches done in 4200 ms leaves 5800 ms; past 10 s the value is
			// negative and Wait returns at once.
			DateTime start = DateTime.Now;
			ArrayList threads = new ArrayList();
			foreach(TestItem child in node.Nodes)
			{
				if(!child.Checked)
					continue;
				// Each branch runs RunNode on its child, so the child's own RunTimes and waits
				// apply inside the branch.
				Thread t = new Thread(new ParameterizedThreadStart(RunBranch));
				t.IsBackground = true;
				t.Start(child);
				threads.Add(t);
			}

			foreach(Thread t in threads)
			{
				// The cycle ends when the slowest branch finishes; after a stop each branch
				// returns at its next check.
				t.Join();
			}

			TimeSpan spent = DateTime.Now - start;
			Wait(IntValue(node, LibItem.s_repeatDelayVar) * 1000 - (int)spent.TotalMilliseconds);
		}

		private void RunBranch(object node)
		{
			RunNode((TestItem)node);
		}

		private void RunDevice(DeviceNode device)
		{
			// A failed dial skips every test inside the device; hanging up after the children
			// happens only when CloseConnection is set.
			if(!Dial(device))
			{
				Status(device.Text + ": dial failed, its tests skipped");
				return;
			}

			RunChildren(device);

			if(((PropBoolItem)device.PropertyList["CloseConnection"]).GetValue)
				HangUp(device);
		}

		private bool Dial(DeviceNode device)
		{
			PropDataCollection props = device.PropertyList;
			// DialupAdapter false means a network adapter, which is taken as already connected.
			if(!((PropBoolItem)props["DialupAdapter"]).GetValue)
				return true;		// a network adapter: nothing to dial

			string iface = props["Interface"].ToString();
			bool done = false;
			// Retries counts extra attempts: Retries 2 allows up to three dials, ending at the
			// first success or on a stop.
			for(int i = 0; i <= IntValue(device, "Retries") && !done && !stopping; i++)
			{
				done = dialup.Dial(iface, props["PhoneNumber"].ToString(), props["Username"].ToString(),
					props["Password"].ToString(), IntValue(device, "Timeout"));
			}
			return done;
		}

		private void HangUp(DeviceNode device)
		{
			if(((PropBoolItem)device.PropertyList["DialupAdapter"]).GetValue)
				dialup.HangUp(device.PropertyList["Interface"].ToString());
		}

		// Required tests need a device node around them, Disallowed ones must have none
		private bool Allowed(UserTestNode node)
		{
			// Only Required and Disallowed are checked, so DontCare and Optional always pass; each
			// refusal is written to the status view.
			bool inDevice = Device(node) != null;
			ConnectRequirements need = node.LibraryEntry.ConnectionRequirement;
			if(need == ConnectRequirements.Required && !inDevice)
			{
				Status(node.Text + ": skipped, it needs a device node");
				return false;
			}
			if(need == ConnectRequirements.Disallowed && inDevice)
			{
				Status(node.Text + ": skipped, it may not run in a device node");
				return false;
			}
			return true;
		}

		private DeviceNode Device(TestItem node)
		{
			System.Windows.Forms.TreeNode parent = node.Parent;
			// Walks up to the nearest DeviceNode; a test outside any device node yields null.
			while(parent != null && !(parent is DeviceNode))
			{
				parent = parent.Parent;
			}
			return (DeviceNode)parent;
		}

		private void RunTest(UserTestNode node, bool single)
		{
			// Three library ids run here; any other test runs only if its entry is External, and
			// other modes do nothing.
			switch(node.LibraryEntry.Id)
			{
				case "WAIT_TIMER":
					Wait(IntValue(node, LibItem.s_waitVar) * 1000);
					return;
				case "DIALUP_TEST":
					if(!Dial(Device(node)))
						Status(node.Text + ": dial failed");
					return;
				case "DISCONNECT_TEST":
					HangUp(Device(node));
					return;
			}

			if(node.LibraryEntry.ExeMode == LibItem.TestExeMode.External)
				RunShell(node, single);
		}

		// Starts the test program and takes its result lines
		private void RunShell(UserTestNode node, bool single)
		{
			CommandLine cmd = node.CommandLine;
			string id = cmd.Id;

			// The command file in the run folder is rewritten before each run, one line per
			// resolved argument.
			if(cmd.CommandFileName != null)
				WriteLines(Path.Combine(runFolder, cmd.CommandFileName), Values(node, cmd.CommandFileArgs));

			string piped = null;
			if(cmd.CommandFilePipedArguments.Length > 0)
			{
				// The piped lines are also saved to the id's .pip file and then written to the
				// program's standard input.
				piped = WriteLines(Path.Combine(runFolder, id + ".pip"), Values(node, cmd.CommandFilePipedArguments));
			}

			StringBuilder args = new StringBuilder();
			foreach(string arg in Values(node, cmd.CommandArgs))
			{
				// Each resolved argument is quoted and followed by a space, so the argument string
				// ends with one space.
				args.Append(DataBase.Firehunter.QuoteArgument(arg)).Append(' ');
			}

			// The executable path is relative to Core.UserTestPath, and the program runs in
			// runFolder.
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Core.UserTestPath, cmd.Executable), args.ToString());
			info.WorkingDirectory = runFolder;
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			// UseShellExecute must be false for these redirections to work.
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;

			Process p = new Process();
			p.StartInfo = info;
			p.OutputDataReceived += new DataReceivedEventHandler(OutputLine);
			p.ErrorDataReceived += new DataReceivedEventHandler(ErrorLine);
			// Stop sets stopping before taking this lock, so either nothing starts after a stop,
			// or the process is listed before Stop's kill loop reads the table.
			lock(programs)
			{
				if(stopping)
					return;
				try
				{
					p.Start();
				}
				catch(Exception e)
				{
					Status(node.Text + ": " + e.Message);
					return;
				}
				programs[p] = single ? null : id;	// a single run's lines go to the status view only
			}

			// Asynchronous reads begin after the process is listed, so the callbacks find its id.
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			if(piped != null)
				p.StandardInput.Write(piped);
			// Closing standard input after the piped text lets a program that reads to end of
			// input go on.
			p.StandardInput.Close();

			// a killed program's own children may hold its output open: Stop does not wait for them
			while(!p.WaitForExit(100) && !stopping)
			{
			}
			// After a stop this returns without waiting; otherwise WaitForExit without a timeout
			// also waits until the redirected output has been read to its end.
			if(!stopping)
				p.WaitForExit();
			lock(programs)
			{
				// Unlisting the process under the lock keeps Stop away from it once it is closed.
				programs.Remove(p);
			}
			p.Close();
		}

		// Each line on standard output is a result line
		private void OutputLine(object sender, DataReceivedEventArgs e)
		{
			// A null line marks the end of the stream.
			if(e.Data == null)
				return;

			string id = TestId(sender);
			if(id != null)
			{
				// Each line is appended to the id's .log file; while recording it is also saved to
				// the output file, and it goes to Core's exporter whenever one exists.
				Append(id + ".log", e.Data);
				DataBase.DsaOutput output = Core.DsaOutput;
				if(recording && (output == null || !output.SaveLogItem(id, e.Data)))
					Status(id + ": result not saved in the output file");
				DataBase.Firehunter fh = Core.Firehunter;
				if(fh != null)
					fh.ExportItem(id, e.Data);
			}
			// Every line reaches the status view, single runs included.
			Status(e.Data);
		}

		private void ErrorLine(object sender, DataReceivedEventArgs e)
		{
			if(e.Data == null)
				return;

			string id = TestId(sender);
			if(id != null)
				Append(id + ".err", e.Data);
			Status(e.Data);
		}

		// The test id of a running program, null for a single run
		private string TestId(object program)
		{
			lock(programs)
			{
				// A process that is not listed, or is listed with null by a single run, yields
				// null.
				return (string)programs[program];
			}
		}

		// A variable of the node stands for its value, Longitude/Latitude for the position
		private string[] Values(TestItem node, string[] names)
		{
			string[] values = new string[names.Length];
			for(int i = 0; i < names.Length; i++)
			{
				// An existing property other than a Category supplies its text; otherwise
				// Longitude and Latitude take the stored position, and any other name passes
				// through literally. Example: names Host and -v, where only Host is a property,
				// give Host's value and -v.
				PropDataBase prop = node.PropertyList[names[i]];
				if(prop != null && prop.DataType != ValidPropDataTypes.Category)
					values[i] = prop.ToString();
				else if(names[i] == "Longitude")
					lock(this) values[i] = longitude;
				else if(names[i] == "Latitude")
					lock(this) values[i] = latitude;
				else
					values[i] = names[i];
			}
			return values;
		}

		private string WriteLines(string file, string[] lines)
		{
			StringBuilder text = new StringBuilder();
			foreach(string line in lines)
			{
				// Every line ends with a bare newline, the last one included; the same text is
				// returned for piping.
				text.Append(line).Append('\n');
			}

			StreamWriter writer = new StreamWriter(file, false);
			writer.Write(text.ToString());
			writer.Close();
			return text.ToString();
		}

		private void Append(string file, string line)
		{
			// The programs lock serializes appends from the output and error callbacks of all
			// running programs.
			lock(programs)
			{
				StreamWriter writer = new StreamWriter(Path.Combine(runFolder, file), true);
				writer.WriteLine(line);
				writer.Close();
			}
		}

		private void Status(string line)
		{
			// Lines are dropped when there is no view manager or status view.
			StatusView view = Core.SystemViewManager == null ? null : Core.SystemViewManager.StatusView;
			if(view != null)
				view.AddLine(line);
		}

		// Waits, held while paused; false when stopped
		private bool Wait(int milliseconds)
		{
			// Waits in steps of at most 100 ms and passes the pause gate before each step, so a
			// pause freezes the remaining time; 250 ms waits as 100, 100 and 50.
			while(milliseconds > 0)
			{
				goEvent.WaitOne();
				if(stopping)
					return false;
				int step = milliseconds < 100 ? milliseconds : 100;
				if(stopEvent.WaitOne(step))
					return false;
				milliseconds -= step;
			}
			// This final gate makes even a zero or negative wait hold while paused and still
			// report a stop.
			goEvent.WaitOne();
			return !stopping;
		}

		private static int RunTimes(TestItem node)
		{
			// No RunTimes property means one run, and the text Infinite gives -1.
			PropIntegerItem prop = node.PropertyList[LibItem.s_runtimesVar] as PropIntegerItem;
			if(prop == null)
				return 1;
			if(prop.AsString == "Infinite")
				return -1;
			return prop.GetValue;
		}

		private static int IntValue(TestItem node, string variable)
		{
			PropIntegerItem prop = node.PropertyList[variable] as PropIntegerItem;
			// A missing or non-integer property counts as 0; for example, no Retries property
			// means a single dial attempt.
			return prop == null ? 0 : prop.GetValue;
		}
	}
}
