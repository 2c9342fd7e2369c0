/*
 * Checks both logging paths. LogFile appends entries to the file named by its static FilePath.
 * LogEvent writes to an event log that Mono keeps as files in a temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MWinUtilsLib;
using Xunit;

namespace Tests
{
    public class WinLoggerTests
    {
        [Fact]
        public void LogFileAppendsEntries()
        {
            // A new GUID file name keeps out entries from other runs, and the file is removed in
            // finally.
            LogFile.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            try
            {
                LogFile.Log("first entry", LogFile.LogType.Information);
                LogFile.Log(new InvalidOperationException("second entry"), LogFile.LogType.Error);

                string text = File.ReadAllText(LogFile.FilePath);
                Assert.Contains("------Information-----", text);
                Assert.Contains("------Error-----", text);
                // These order checks show that each entry's type header is written before its
                // text, after the earlier entry.
                Assert.True(text.IndexOf("first entry") < text.IndexOf("------Error-----"));
                Assert.True(text.IndexOf("------Error-----") < text.IndexOf("second entry"));
            }
            finally
            {
                File.Delete(LogFile.FilePath);
            }
        }

        [Fact]
        public void LogEventWritesToTheEventLog()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // With MONO_EVENTLOG_TYPE set to local: and a folder, Mono stores the event log as
            // files there and leaves the system log untouched.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            try
            {
                LogEvent.Write("MWinTest", "event entry", LogEvent.LogName.Application, EventLogEntryType.Warning);
                // The exception overload takes its event source from the exception's Source
                // property.
                LogEvent.Write(new InvalidOperationException("failed entry") { Source = "MWinTest" }, LogEvent.LogName.Application, EventLogEntryType.Error);

                EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
                // The folder is new, so exactly the two entries written above appear, in write
                // order.
                Assert.Equal(2, entries.Length);
                Assert.All(entries, entry => Assert.Equal("MWinTest", entry.Source));
                Assert.Equal("event entry", entries[0].Message);
                Assert.Equal(EventLogEntryType.Warning, entries[0].EntryType);
                Assert.Equal("failed entry", entries[1].Message);
                Assert.Equal(EventLogEntryType.Error, entries[1].EntryType);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                Directory.Delete(folder, true);
            }
        }
    }
}
