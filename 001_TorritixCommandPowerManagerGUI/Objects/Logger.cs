/*
 * The app's log. Entries go to the Windows event log under the source "Torritix Command Power
 * Manager"; where that cannot be written they are appended to CommandPowerManager.log in the
 * temp folder. Logging never throws.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Torritix.CommandPowerManager.Utilities
{
    public static class Logger
    {
        private const string SOURCE = "Torritix Command Power Manager";

        /// <summary>messageResourceId is the GUI's resource key of the message; it is logged as is.</summary>
        public static void TryWriteLog(string messageResourceId, Exception error, string location)
        {
            TryWriteLogText(messageResourceId, error, location);
        }

        public static void TryWriteLogText(string text, EventLogEntryType type, string location)
        {
            string entry = string.Format("{0} [{1}]", text, location);
            try
            {
                EventLog.WriteEntry(SOURCE, entry, type);
            }
            catch (Exception)
            {
                try
                {
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), "CommandPowerManager.log"),
                        string.Format("{0:s} {1} {2}{3}", DateTime.Now, type, entry, Environment.NewLine));
                }
                catch (Exception)
                {
                }
            }
        }

        public static void TryWriteLogText(string text, Exception error, string location = null, EventLogEntryType type = EventLogEntryType.Error)
        {
            TryWriteLogText(error == null ? text : text + Environment.NewLine + error, type, location);
        }
    }
}
