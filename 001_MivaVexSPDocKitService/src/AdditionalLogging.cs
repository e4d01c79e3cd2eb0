/*
 * Appends timestamped messages to a text file through one lazily created shared instance;
 * SetPathToFile sets the path and writes a start message. Until a path is set, every LogMessage
 * call does nothing.
 */
using System;
using System.IO;
using MivaVex.SPDocKit.Business.Service;
using MivaVex.SPDocKit.Business.Utilities;
using MivaVex.SPDocKit.Business.Utilities.Synchronization;

namespace MivaVex.SPDocKit.Service
{
    class AdditionalLogging
    {
        private static AdditionalLogging _instance = null;

        private static string _logFilePath;

        public static void SetPathToFile(string logFilePath)
        {
            _logFilePath = logFilePath;
            Instance.LogMessage("Logging Started");
        }

        public static AdditionalLogging Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AdditionalLogging();
                }
                return _instance;
            }
        }

        public void LogMessage(string message)
        {
            if (string.IsNullOrEmpty(_logFilePath)) return;

            try
            {
                File.AppendAllText(_logFilePath, string.Format("{0}\t\t{1}", DateTime.Now.ToString("G"), message));
            }
            catch (Exception ex)
            {
                using (var eventLogManager = new MivaVex.SPDocKit.Business.EventLog.EventLogManager())
                {
                    eventLogManager.WriteException(ex);
                }

                // Clearing the path after a failed write, once the exception is in the event log,
                // turns all later calls into no-ops instead of failing and logging again on each
                // message.
                _logFilePath = null;
            }
        }
    }
}
