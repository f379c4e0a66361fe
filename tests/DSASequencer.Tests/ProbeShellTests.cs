/*
 * Runs whole sequences that the tests build in code under the model node of a fresh sequence,
 * through Core.Record, Play and ExecuteTest. Results are checked in the per-test .log files and
 * the .wdt in a temporary folder. The constructor makes that folder and a local page for HTTP
 * tests to fetch. Dispose moves the working directory out of the folder before deleting it,
 * because some tests make the folder the working directory.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Diagnostics;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Welvitor.Sequencer;
using Xunit;

namespace Welvitor.Tests
{
	public class ProbeShellTests : IDisposable
	{
		private string folder;
		private string page;

		public ProbeShellTests()
		{
			new DSASequencer().NewSequence();
			folder = Path.Combine(Path.GetTempPath(), "probe_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			page = Path.Combine(folder, "page.html");
			File.WriteAllText(page, "<html>probe</html>");
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(folder, true);
		}

		private TestItem Model
		{
			get { return (TestItem)Core.ActiveSequence.Root.Nodes[0]; }
		}

		private TestItem Add(TestItem parent, TestItem node)
		{
			parent.Nodes.Add(node);
			// AfterCreate runs only after the node has been added to its parent.
			node.AfterCreate();
			return node;
		}

		private TestItem Free(TestItem parent)
		{
			return Add(parent, new DeviceFreeNode(Core.ActiveSequence, Core.SequencerLibrary["DEVICEFREE_NODE"], true));
		}

		private UserTestNode Test(TestItem parent, string id)
		{
			return (UserTestNode)Add(parent, new UserTestNode(Core.ActiveSequence, Core.SequencerLibrary[id], true));
		}

		private UserTestNode Http(TestItem parent)
		{
			UserTestNode node = Test(parent, "HTTP_TEST");
			node.UpdateProperty("Url", "file://" + page);
			return node;
		}

		private void WaitIdle(int seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// The run counts as finished only when the session is Idle and Core.DsaOutput has also
			// been released, so the .wdt is closed before a test reads it.
			while(SessionState.State != SessionStates.Idle || Core.DsaOutput != null)
			{
				Assert.True(watch.Elapsed.TotalSeconds < seconds, "run did not end");
				Thread.Sleep(20);
			}
		}

		private long RecordAndWait()
		{
			Stopwatch watch = Stopwatch.StartNew();
			Core.Record(Path.Combine(folder, "run.wdt"));
			WaitIdle(10);
			return watch.ElapsedMilliseconds;
		}

		private string[] Log(string id)
		{
			string file = Path.Combine(folder, id + ".log");
			return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		}

		private string url;

		// a server on 127.0.0.1 that answers only when the test says so
		private HttpListener Listen()
		{
			HttpListener listener = new HttpListener();
			// Random.Next excludes its upper bound, so the port falls between 20000 and 29999. The
			// listener answers nothing on its own, so an HTTP test pointed at it waits.
			url = "http://127.0.0.1:" + new Random().Next(20000, 30000) + "/";
			listener.Prefixes.Add(url);
			listener.Start();
			return listener;
		}

		[Fact]
		public void RecordWritesResultLinesOfHttpAndDnsIntoTheWdt()
		{
			TestItem free = Free(Model);
			Http(free).UpdateProperty("Name", "web");
			Test(free, "DNS_TEST").UpdateProperty("Host", "localhost");
			Core.SetGPSPosition("13.4050", "52.5200");

			RecordAndWait();

			string wdt = File.ReadAllText(Path.Combine(folder, "run.wdt"));
			string[] http = Log("HTTP_TEST")[0].Split(',');
			Assert.Equal(new string[] {"HTTP_TEST", "OK", "web"}, new string[] {http[0], http[1], http[2]});
			// The two strings passed to SetGPSPosition come out unchanged as fields 5 and 6.
			Assert.Equal("13.4050,52.5200", http[5] + "," + http[6]);
			// Field 8 is 18, the byte count of "<html>probe</html>" (6 + 5 + 7).
			Assert.Equal("18", http[8]);
			Assert.Contains(Log("HTTP_TEST")[0], wdt);
			string[] dns = Log("DNS_TEST")[0].Split(',');
			Assert.Equal("DNS_TEST,OK,13.4050,52.5200", dns[0] + "," + dns[1] + "," + dns[5] + "," + dns[6]);
			Assert.Contains(Log("DNS_TEST")[0], wdt);
		}

		[Fact]
		public void PlayRunsWithoutWritingAWdt()
		{
			Http(Free(Model));
			Directory.SetCurrentDirectory(folder);

			Core.Play();
			WaitIdle(10);

			Assert.Single(Log("HTTP_TEST"));
			Assert.Empty(Directory.GetFiles(folder, "*.wdt"));
		}

		[Fact]
		public void StopEndsAnInfiniteRunAtOnceKillingItsTestProgram()
		{
			HttpListener silent = Listen();
			UserTestNode node = Http(Free(Model));
			node.UpdateProperty("Url", url);
			node.UpdateProperty("RunTimes", "Infinite");
			Core.Record(Path.Combine(folder, "run.wdt"));
			// The 700 ms give the test program time to start and block on the silent server. Stop
			// must then return within 500 ms, leave the session Idle and write no result.
			Thread.Sleep(700);

			Stopwatch watch = Stopwatch.StartNew();
			Core.Stop();

			Assert.True(watch.ElapsedMilliseconds < 500, watch.ElapsedMilliseconds.ToString());
			Assert.Equal(SessionStates.Idle, SessionState.State);
			silent.Close();
			Assert.Empty(Log("HTTP_TEST"));
		}

		[Fact]
		public void PauseHoldsTheRunAndContinueResumesIt()
		{
			TestItem free = Free(Model);
			Test(free, "WAIT_TIMER").UpdateProperty("WaitTime", "1");
			Http(free);
			Core.Record(Path.Combine(folder, "run.wdt"));
			// Pause comes straight after Record. The one-second wait timer comes first, so after
			// 1.5 s the HTTP test still must not have logged.
			Core.Pause();
			Thread.Sleep(1500);

			Assert.Empty(Log("HTTP_TEST"));
			Core.Continue();
			WaitIdle(5);
			Assert.Single(Log("HTTP_TEST"));
		}

		[Fact]
		public void ExecuteSingleRunsTheSelectedTestOnceToTheStatusViewOnly()
		{
			HttpListener listener = Listen();
			UserTestNode node = Http(Free(Model));
			node.UpdateProperty("Url", url);
			Core.ActiveSequence.SelectedNode = node;
			Directory.SetCurrentDirectory(folder);

			Core.ExecuteTest();
			IAsyncResult request = listener.BeginGetContext(null, null);
			Assert.True(request.AsyncWaitHandle.WaitOne(5000));
			listener.EndGetContext(request).Response.Close();
			WaitIdle(5);

			// Once the first request has been answered, no second request may arrive within 300
			// ms, which shows the selected test ran only once.
			Assert.False(listener.BeginGetContext(null, null).AsyncWaitHandle.WaitOne(300));
			listener.Close();
			Assert.Empty(Directory.GetFiles(folder, "*.log"));
		}

		[Fact]
		public void RunTimesCountsTheRuns()
		{
			Http(Free(Model)).UpdateProperty("RunTimes", "3");
			// Counts the process's open file descriptors through /proc, so this test needs Linux.
			// The same count after three runs shows each run released its handles.
			int open = Directory.GetFileSystemEntries("/proc/self/fd").Length;

			RecordAndWait();

			Assert.Equal(3, Log("HTTP_TEST").Length);
			Assert.Equal(open, Directory.GetFileSystemEntries("/proc/self/fd").Length);	// each program's pipes closed
		}

		[Fact]
		public void WaitTimeFollowsEachRun()
		{
			TestItem free = Free(Model);
			free.UpdateProperty("RunTimes", "2");
			free.UpdateProperty("WaitTime", "1");
			Http(free);

			long spent = RecordAndWait();

			Assert.Equal(2, Log("HTTP_TEST").Length);
			// Two runs, each followed by a one-second wait, take at least 2000 ms.
			Assert.True(spent >= 2000, spent.ToString());
		}

		[Fact]
		public void ParallelChildrenRunAtTheSameTime()
		{
			TestItem parallel = Add(Free(Model), new ParallelNode(Core.ActiveSequence, Core.SequencerLibrary["PARALLEL_SEQUENCE"], true));
			Test(parallel, "WAIT_TIMER").UpdateProperty("WaitTime", "1");
			Test(parallel, "WAIT_TIMER").UpdateProperty("WaitTime", "1");
			Http(parallel);

			long spent = RecordAndWait();

			// The two one-second waits overlap, so the run takes at least 1000 ms but less than
			// 1950 ms.
			Assert.True(spent >= 1000 && spent < 1950, spent.ToString());	// one after another would take 2 s
			Assert.Single(Log("HTTP_TEST"));
		}

		[Fact]
		public void RequiredTestUnderADeviceFreeNodeIsSkipped()
		{
			Core.SequencerLibrary["HTTP_TEST"].ConnectionRequirement = ConnectRequirements.Required;
			TestItem free = Free(Model);
			Http(free);
			Test(free, "DNS_TEST");

			RecordAndWait();

			Assert.Empty(Log("HTTP_TEST"));
			Assert.Single(Log("DNS_TEST"));
		}

		[Fact]
		public void FailedDialSkipsTheDeviceChildren()
		{
			// This device node has no PhoneNumber, so its dial fails and its HTTP child is
			// skipped. The second node has a number, so its DNS child runs.
			TestItem noNumber = Add(Model, new DeviceNode(Core.ActiveSequence, Core.SequencerLibrary["DEVICE_NODE"], true));
			Http(noNumber);
			TestItem dialled = Add(Model, new DeviceNode(Core.ActiveSequence, Core.SequencerLibrary["DEVICE_NODE"], true));
			dialled.UpdateProperty("PhoneNumber", "5550100");
			Test(dialled, "DNS_TEST");

			RecordAndWait();

			Assert.Empty(Log("HTTP_TEST"));
			Assert.Single(Log("DNS_TEST"));
		}

		[Fact]
		public void EmptyValueStaysOneArgument()
		{
			UserTestNode node = Http(Free(Model));
			CommandLine cmd = new CommandLine("HTTP_TEST");
			cmd.Executable = "http_test";
			// No position is set, so Longitude is empty. It must still count as one argument, so
			// Url stays in its place and the test reports OK.
			cmd.CommandArgs = new string[] {"Longitude", "Url", "ConnectTimeout", "MaxTime"};
			node.CommandLine = cmd;

			RecordAndWait();

			Assert.Equal("HTTP_TEST,OK,", Log("HTTP_TEST")[0].Substring(0, 13));
		}

		[Fact]
		public void OnlyAModelInTheSequenceStartsTheQosUpload()
		{
			TestItem model = Model;
			model.UpdateProperty("FH_Export", "true");
			model.UpdateProperty("FH_Host", "127.0.0.1");
			Configuration.FilePathInfo.AssignOutput(Path.Combine(folder, "run.wdt"));
			TestItem copy = (TestItem)model.Clone();		// copied, as the tree keeps it
			// The model is removed from the tree, so entering Recording must not create
			// Core.Firehunter, even though a copy of the model still has FH_Export set.
			model.Remove();		// deleted from the tree
			SessionState.State = SessionStates.Recording;
			Assert.Null(Core.Firehunter);
			SessionState.State = SessionStates.Idle;

			Core.ActiveSequence.Root.Nodes.Add((TestItem)copy.Clone());		// pasted, as a clone of the kept copy
			SessionState.State = SessionStates.Recording;
			Assert.NotNull(Core.Firehunter);
			Core.Stop();
		}

		[Fact]
		public void ArgumentsAreVariableValuesPositionAndLiterals()
		{
			UserTestNode node = Http(Free(Model));
			CommandLine cmd = new CommandLine("HTTP_TEST");
			cmd.Executable = "http_test";
			// An entry that names no variable is passed through as text, so it appears as the name
			// field. Longitude and Latitude are unset, so fields 5 and 6 come out empty.
			cmd.CommandArgs = new string[] {"a \"literal\" name", "Url", "ConnectTimeout", "MaxTime", "Longitude", "Latitude"};
			node.CommandLine = cmd;

			RecordAndWait();

			string[] line = Log("HTTP_TEST")[0].Split(',');
			Assert.Equal("OK,a \"literal\" name,,", line[1] + "," + line[2] + "," + line[5] + "," + line[6]);
			Assert.Equal("18", line[8]);
		}
	}
}
