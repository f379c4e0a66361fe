/*
 * Tests exports of one recorded result line. DsaOutput writes the line to a .wdt and reads it
 * back, then DsaExporter writes CSV files and Firehunter writes one QoS text file per result,
 * optionally uploading it. The tests share static Configuration settings (FilePathInfo,
 * Export.ExportTimeAsUTC, Export.Prefix), so a test that changes one sets it back before it ends.
 */
using System;
using System.IO;
using System.Threading;
using System.Globalization;
using Welvitor.DataBase;
using Xunit;

namespace Welvitor.Tests
{
	public class ExportTests
	{
		/// <summary>
		/// The fields follow the CSV header asserted below: test, status, name, a slash-separated
		/// date field, time, longitude, latitude, duration, bytes and seconds.
		/// </summary>
		private const string HttpLine = "HTTP_TEST,OK,Home,2026/12/10/1796945730,23:35:30,7.5,46.25,120,5120,0.12";

		// a recording of one result line, read back as Options' exports read it
		private static DsaOutput Recording(string folder)
		{
			// The new sequence is created first. AssignOutput then sets
			// Configuration.FilePathInfo.Output, which is the path read back below. The reader is
			// returned still open, and the caller closes it.
			new DSASequencer().NewSequence();
			Configuration.FilePathInfo.AssignOutput(Path.Combine(folder, "drive.wdt"));
			DsaOutput output = new DsaOutput();
			Assert.True(output.OpenForWrite());
			output.SaveLogItem("HTTP_TEST", HttpLine);
			output.Close();

			DsaOutput input = new DsaOutput();
			Assert.True(input.OpenForRead(Configuration.FilePathInfo.Output));
			return input;
		}

		private static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void CsvExportWritesTheColumnsInUtcOrLocalTime()
		{
			string folder = NewFolder();
			string logFile = null, data = null;
			DsaOutput input = Recording(folder);
			Assert.True(input.ReadNextResult(ref logFile, ref data));
			input.Close();

			DsaExporter exporter = new DsaExporter();
			exporter.RecordStart(folder);
			Configuration.Export.ExportTimeAsUTC = true;
			// Both exports go to the same drive_HTTP_TEST.csv, which therefore holds the template
			// title and the header once, followed by one row per export: the UTC row first, then
			// the local row.
			Assert.True(exporter.ExportCsvLog("drive", logFile, data));
			Configuration.Export.ExportTimeAsUTC = false;
			Assert.True(exporter.ExportCsvLog("drive", logFile, data));
			// ExportTimeAsUTC is left true for the tests that follow.
			Configuration.Export.ExportTimeAsUTC = true;

			// Empty entries are dropped so that the final CRLF adds no blank line.
			string[] lines = File.ReadAllText(Path.Combine(folder, "drive_HTTP_TEST.csv")).Split(new string[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal("HTTP TEST TEMPLATE", lines[0]);
			Assert.Equal("Test,Status,Name,Date,Time,Longitude,Latitude,Duration [ms],Bytes,Seconds", lines[1]);
			// Longitude and latitude are written with six decimals and the seconds with three,
			// whatever the input held.
			Assert.Equal("HTTP_TEST,OK,Home,12/10/2026,23:35:30,7.500000,46.250000,120,5120,0.120", lines[2]);
			// local time is Asia/Kolkata (test.runsettings)
			Assert.Equal("HTTP_TEST,OK,Home,12/11/2026,05:05:30,7.500000,46.250000,120,5120,0.120", lines[3]);
		}

		[Fact]
		public void ExportsKeepTheDecimalPointUnderACommaLocale()
		{
			string folder = NewFolder();
			string logFile = null, data = null;
			DsaOutput input = Recording(folder);
			Assert.True(input.ReadNextResult(ref logFile, ref data));
			input.Close();
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE uses a comma as its decimal separator. The culture applies only to the two
			// exports and is reset before the asserts.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			DsaExporter csv = new DsaExporter();
			csv.RecordStart(folder);
			csv.ExportCsvLog("drive", logFile, data);
			Firehunter qos = new Firehunter();
			qos.RecordStart(folder);
			qos.ExportItem(logFile, data);
			Thread.CurrentThread.CurrentCulture = culture;

			Assert.EndsWith(",7.500000,46.250000,120,5120,0.120\r\n", File.ReadAllText(Path.Combine(folder, "drive_HTTP_TEST.csv")));
			// The QoS file is named after the Name field and the number after the last slash of
			// the date field. Its single line holds that number, the bytes and the seconds to
			// three decimals, separated by spaces.
			Assert.Equal("1796945730 5120 0.120\r\n", File.ReadAllText(Path.Combine(folder, "Home_1796945730.txt")));
		}

		[Fact]
		public void ResultIsSavedOnlyWhileTheOutputIsOpen()
		{
			new DSASequencer().NewSequence();
			Configuration.FilePathInfo.AssignOutput(Path.Combine(NewFolder(), "drive.wdt"));
			DsaOutput output = new DsaOutput();
			// A line is refused before OpenForWrite and again after Close.
			Assert.False(output.SaveLogItem("HTTP_TEST", HttpLine));
			Assert.True(output.OpenForWrite());
			Assert.True(output.SaveLogItem("HTTP_TEST", HttpLine));
			output.Close();
			Assert.False(output.SaveLogItem("HTTP_TEST", HttpLine));
		}

		[Fact]
		public void QosExportWritesOneFilePerResult()
		{
			string folder = NewFolder();
			string logFile = null, data = null;
			DsaOutput input = Recording(folder);
			// The prefix is placed in front of the QoS file name with an underscore. It is reset
			// to empty after the export.
			Configuration.Export.Prefix = "site7";
			Firehunter exporter = new Firehunter();
			exporter.RecordStart(folder);
			while(input.ReadNextResult(ref logFile, ref data))
			{
				Assert.True(exporter.ExportItem(logFile, data));
			}
			input.Close();
			Configuration.Export.Prefix = "";

			Assert.Equal("1796945730 5120 0.120\r\n", File.ReadAllText(Path.Combine(folder, "site7_Home_1796945730.txt")));
		}

		[Fact]
		public void QosUploadTakesTheFileOutOfTheExportFolder()
		{
			string upload = NewFolder();
			string logFile = null, data = null;
			DsaOutput input = Recording(NewFolder());
			Assert.True(input.ReadNextResult(ref logFile, ref data));
			input.Close();
			Firehunter exporter = new Firehunter();
			// Once the upload is started, the exported file ends up in the upload folder and no
			// .txt file is left in FirehunterFolder.
			Assert.True(exporter.StartFtpExporter("localhost", upload, "", "", ""));

			Assert.True(exporter.ExportItem(logFile, data));
			Assert.True(File.Exists(Path.Combine(upload, "Home_1796945730.txt")));
			Assert.Empty(Directory.GetFiles(Configuration.FilePathInfo.FirehunterFolder, "*.txt"));
		}
	}
}
