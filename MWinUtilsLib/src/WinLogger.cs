/*
 * Writes messages either to the Windows event log or as entries appended to a text file.
 * Exceptions are logged through their Source and Message, or through their Message alone.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;

namespace MWinUtilsLib
{

    public static class LogEvent
    {
        public enum LogName
        {
            Application = 1,
            System = 2,
            Security = 3
        }

        /// <summary>
        /// logName is used only when the source is not registered yet. A source that already exists
        /// writes to the log it is registered with.
        /// </summary>
        public static void Write(string source, string message, LogEvent.LogName logName, EventLogEntryType eventLogEntryType)
        {

            string lname = logName.ToString();
            
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, lname);
            EventLog.WriteEntry(source, message, eventLogEntryType);

        }

        public static void Write(Exception err, LogEvent.LogName logName, EventLogEntryType eventLogEntryType)
        {
            Write(err.Source, err.Message, logName, eventLogEntryType);   
        }
    }
    public static class LogFile
    {
        public enum LogType
        {
            Information = 1,
            Warning = 2,
            Error = 3
        }

        /// <summary>
        /// Shared by every Log call and must be set first, because FileStream throws on a null
        /// path.
        /// </summary>
        public static string FilePath { get; set; }

        public static void Log(string message, LogType logType)
        {
            //Append creates the file when it does not exist yet
            using (FileStream fs = new FileStream(FilePath, FileMode.Append, FileSystemRights.AppendData, FileShare.Write, 4096, FileOptions.None))
            {
                StreamWriter sw = new StreamWriter(fs);

                // Each entry holds a header with the type name, the local time, the message and a
                // blank line.
                sw.WriteLine("------" + logType.ToString() + "-----");
                sw.WriteLine(DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"));
                sw.WriteLine(message);
                sw.WriteLine();

                sw.Flush(); sw.Close();
                fs.Close();
            }

        }

        public static void Log(Exception err, LogType logType)
        {
            Log(err.Message, logType);
        }
    }
}
