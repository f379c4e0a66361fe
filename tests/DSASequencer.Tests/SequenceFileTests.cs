/*
 * Tests sequence files and the test library. A new sequence holds a root with one model node. A
 * saved .wam reloads its tree, its property values and the Options settings. The library XML is
 * read the same way under a comma locale, is checked against its schema and version, and can be
 * loaded from a modified copy of TestLibrary.xml.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Globalization;
using Welvitor.SequenceEdit;
using Welvitor.SequenceLib;
using Xunit;

namespace Welvitor.Tests
{
	public class SequenceFileTests
	{
		private static string TempFile(string extension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
		}

		[Fact]
		public void NewSequenceHoldsRootAndOneServiceModel()
		{
			DSASequencer sequencer = new DSASequencer();
			sequencer.NewSequence();

			TestItem root = Core.ActiveSequence.Root;
			Assert.Equal("ROOT", root.LibraryEntry.Id);
			Assert.Single(root.Nodes);
			Assert.IsType<ModelNode>(root.Nodes[0]);
			// A new sequence is active but not dirty.
			Assert.True(sequencer.IsAactive);
			Assert.False(sequencer.IsDirty);
		}

		[Fact]
		public void SavedSequenceReopensWithItsNodesAndVariables()
		{
			DSASequencer sequencer = new DSASequencer();
			sequencer.NewSequence();
			SequenceTest sequence = Core.ActiveSequence;
			TestItem model = (TestItem)sequence.Root.Nodes[0];
			model.UpdateProperty("FH_Host", "127.0.0.1");
			TestItem free = new DeviceFreeNode(sequence, Core.SequencerLibrary["DEVICEFREE_NODE"], true);
			model.Nodes.Add(free);
			// The false argument leaves the node unchecked, which is checked after reload through
			// http.Checked.
			TestItem http = new UserTestNode(sequence, Core.SequencerLibrary["HTTP_TEST"], false);
			free.Nodes.Add(http);
			http.UpdateProperty("Name", "Home page");
			http.UpdateProperty("RunTimes", "Infinite");
			http.UpdateProperty("MaxTime", "12.5");
			http.UpdateProperty("ConnectTimeout", "Default");
			TestItem dns = new UserTestNode(sequence, Core.SequencerLibrary["DNS_TEST"], true);
			free.Nodes.Add(dns);
			dns.UpdateProperty("Family", "ahostsv4");

			string file = TempFile(".wam");
			sequencer.SaveSequenceAs(file);
			// A new sequence is created between save and load so that the asserts read the
			// reloaded tree, not the one still in memory.
			sequencer.NewSequence();
			sequencer.LoadSequence(file);

			TestItem root = Core.ActiveSequence.Root;
			model = (TestItem)root.Nodes[0];
			Assert.Equal("127.0.0.1", model.PropertyList["FH_Host"].ToString());
			free = (TestItem)model.Nodes[0];
			Assert.IsType<DeviceFreeNode>(free);
			http = (TestItem)free.Nodes[0];
			Assert.Equal("Home page", http.Text);
			Assert.False(http.Checked);
			Assert.Equal("Infinite", http.PropertyList["RunTimes"].ToString());
			Assert.Equal("12.5", http.PropertyList["MaxTime"].ToString());
			// Default is saved and reloaded as the word, not as the number it stands for.
			Assert.Equal("Default", http.PropertyList["ConnectTimeout"].ToString());
			dns = (TestItem)free.Nodes[1];
			Assert.Equal("ahostsv4", ((PropEnumItem)dns.PropertyList["Family"]).CurrentName);
			// Loading a sequence leaves it not dirty.
			Assert.False(sequencer.IsDirty);
			File.Delete(file);
		}

		[Fact]
		public void OptionsAreSavedInTheSequenceFile()
		{
			DSASequencer sequencer = new DSASequencer();
			sequencer.NewSequence();
			Configuration.StatusView.NumberOfLines = 250;
			Configuration.StatusView.CreateLogFile = false;
			Configuration.Export.ExportTimeAsUTC = false;
			Configuration.Export.Prefix = "site7";

			string file = TempFile(".wam");
			sequencer.SaveSequenceAs(file);
			// The values are changed after saving, so only the load can bring back the saved ones.
			Configuration.StatusView.NumberOfLines = 1000;
			Configuration.StatusView.CreateLogFile = true;
			Configuration.Export.ExportTimeAsUTC = true;
			Configuration.Export.Prefix = "";
			sequencer.LoadSequence(file);

			Assert.Equal(250, Configuration.StatusView.NumberOfLines);
			Assert.False(Configuration.StatusView.CreateLogFile);
			Assert.False(Configuration.Export.ExportTimeAsUTC);
			Assert.Equal("site7", Configuration.Export.Prefix);
			Configuration.StatusView.NumberOfLines = 1000;
			Configuration.StatusView.CreateLogFile = true;
			Configuration.Export.ExportTimeAsUTC = true;
			File.Delete(file);
		}

		[Fact]
		public void LibraryNumbersReadTheSameUnderACommaLocale()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// NewSequence reads the library while the culture is de-DE, and the culture is reset
			// before the asserts.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			new DSASequencer().NewSequence();
			Thread.CurrentThread.CurrentCulture = culture;

			PropFloatItem maxTime = (PropFloatItem)Core.SequencerLibrary["HTTP_TEST"].DefaultProperties["MaxTime"];
			// A MinValue of 0.1 shows the library's numbers are parsed independently of the
			// current culture.
			Assert.Equal(0.1, maxTime.MinValue, 6);
			Assert.Equal(3600, maxTime.MaxValue);
		}

		// the library as TestLibrary.xml holds it, with one text replaced
		private static Hashtable LoadLibrary(string text, string replacement)
		{
			string xml = File.ReadAllText(Path.Combine(Core.ResourceLocation, "TestLibrary.xml"));
			SequenceLibrary library = new SequenceLibrary();
			// The schema is loaded before the library XML, which is read from memory with the text
			// replaced.
			library.LoadSchema(Path.Combine(Core.ResourceLocation, "TestLibrary.xsd"));
			return library.LoadLibrary(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.Replace(text, replacement))));
		}

		[Fact]
		public void LibraryTakesTheRepeatDelayLabelAndEndsAtItsEndElement()
		{
			// Inserts a RepeatDelay label entry into defaultNames, and PARALLEL_SEQUENCE takes
			// Cycle as that property's label.
			Hashtable items = LoadLibrary("</defaultNames>", "<node varName=\"RepeatDelay\"><label>Cycle</label></node></defaultNames>");
			Assert.Equal("Cycle", ((PropEditBase)((LibItem)items["PARALLEL_SEQUENCE"]).DefaultProperties["RepeatDelay"]).Label);

			// cut after the shell list
			Assert.ThrowsAny<Exception>(delegate { LoadLibrary("</testLibrary>", ""); });
		}

		[Fact]
		public void LibraryOfAnotherVersionIsRefused()
		{
			string message = null;
			try
			{
				// Changing the version attribute to 2.0 raises SequenceLibraryException with the
				// message below.
				LoadLibrary("<testLibrary version=\"1.0\">", "<testLibrary version=\"2.0\">");
			}
			catch(SequenceLibrary.SequenceLibraryException e)
			{
				message = e.Message;
			}
			Assert.Equal("Library version not 1.0", message);
		}
	}
}
