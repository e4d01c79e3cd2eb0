/*
 * Writes migration progress to two files whose names share one timestamp, inside an
 * IndexMigrationLogs folder under the application data folder. One is a semicolon-separated CSV
 * with a header row and one row per IndexMigrationCsvData. The other is a verbose log of
 * exceptions and failure messages. A static lock is shared by all instances and serializes
 * directory creation and every file write.
 */
using MivaVex.SecurityManager.Business;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MivaVex.Point.MigrationTool
{
    class MigrationLogger
    {
        public static readonly string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private const string CsvDataFileName = "Migration.csv";
        private const string VerboseLogFileName = "verbose.log";

        /// <summary>
        /// Static, so separate logger instances in one process still serialize on it. C# locks are
        /// re-entrant, so the nested lock in createAndSetHeaders does not deadlock.
        /// </summary>
        private static readonly object _lockObject = new object();

        private static readonly string[] _alertHeaders =
        {
            "Time Start",
            "Index Day",
            "Overall Duration (s)",
            "Total Events Lucene",
            "Total Events Inserted To CosmosDB",
            "Total Duplicates In Lucene Index",
            "Total Failed Imports",
            "Total Bad Requests",
            "Total RU Used",
            "RU/s",
            "Total MB Size",
            "Throughput (MB/h)",
            "Error"
        };

        private FileInfo _csvDataFileInfo;
        private string _verboseLogFullPath;

        public MigrationLogger()
        {
            var date = DateTime.Now;
            var directoryPath = getDirectoryPath();

            // Both file names take the same DateTime, so a CSV and its verbose log can be paired
            // by their suffix.
            _verboseLogFullPath = Path.Combine(directoryPath, addTimestampToFilename(VerboseLogFileName, date));
            var csvDataFilePath = Path.Combine(directoryPath, addTimestampToFilename(CsvDataFileName, date));
            ensureCsvDataFileInfo(csvDataFilePath);
        }

        private string addTimestampToFilename(string filename, DateTime date)
        {
            var ext = Path.GetExtension(filename);
            // Adds a suffix before the extension, e.g. "Migration.csv" becomes
            // "Migration_yyyy_MM_dd__hh_mm_ss.csv". "hh" is the 12-hour clock hour, and there is
            // no AM/PM marker.
            return Path.GetFileNameWithoutExtension(filename) + string.Format("_{0:yyyy_MM_dd__hh_mm_ss}{1}", date, ext);
        }

        private string getDirectoryPath()
        {
            var directoryPath = Path.Combine(AppProperties.ApplicationDataFolder, "IndexMigrationLogs");
            ensureDirectory(directoryPath);
            return directoryPath;
        }

        private void ensureDirectory(string path)
        {
            lock (_lockObject)
            {
                var directoryInfo = new DirectoryInfo(path);
                if (!directoryInfo.Exists)
                {
                    directoryInfo.Create();
                }
            }
        }

        private void ensureCsvDataFileInfo(string path)
        {
            lock (_lockObject)
            {
                _csvDataFileInfo = new FileInfo(path);
                // Headers are written only when the file does not exist yet. An existing file just
                // gets new rows appended.
                if (!_csvDataFileInfo.Exists)
                {
                    createAndSetHeaders();
                }
            }
        }

        private void createAndSetHeaders()
        {
            lock (_lockObject)
            {
                using (var sw = _csvDataFileInfo.CreateText())
                {
                    writeToStream(sw, _alertHeaders);
                }
            }
        }

        private void writeToStream(StreamWriter sw, params string[] strings)
        {
            // Fields are joined with ";" exactly as given, then a newline is added, and the writer
            // is flushed so each row reaches disk right away.
            string s = string.Join(";", strings);
            s += Environment.NewLine;

            sw.Write(s);
            sw.Flush();
        }

        public void WriteCsvData(IndexMigrationCsvData csvData)
        {
            lock (_lockObject)
            {
                using (var sw = _csvDataFileInfo.AppendText())
                {
                    var list = new List<string>(csvData.GetData());

                    writeToStream(sw, list.ToArray());
                }
            }
        }

        public void WriteFailureDetails(DateTime date, Exception ex, List<string> failures)
        {
            // Returns early only when there is no exception and failures is a non-null empty list.
            // If both are null, the banner line with the date is still written.
            if (ex == null && failures != null && !failures.Any()) { return; }

            lock (_lockObject)
            {
                using (StreamWriter sw = File.AppendText(_verboseLogFullPath))
                {
                    sw.WriteLine(new string('#', 20) + "   " + date.ToShortDateString() + "   " + new string('#', 20));

                    if (ex != null)
                    {
                        sw.WriteLine(ex.ToString());
                        // The inner exception is written again separately, after the outer
                        // exception's full text.
                        if (ex.InnerException != null)
                        {
                            sw.WriteLine(ex.InnerException.ToString());
                        }
                    }

                    if (failures != null && failures.Any())
                    {
                        foreach (var failure in failures)
                        {
                            sw.WriteLine(failure);
                        }
                    }
                }
            }
        }
    }
}
