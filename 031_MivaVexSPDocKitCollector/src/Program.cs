/*
 * Entry point of the collector: it reads command-line switches, then either asks the service
 * controller to start the snapshot service while a sync object is held, or, when snapshots are
 * enabled in settings, loads a farm description through a temporary file. All arguments are read
 * before any action runs, so /log anywhere in the list turns on verbose console messages for every
 * later step. A /rs switch wins over /cs when both are given. Exceptions are written to the
 * Windows event log, and failures while logging are swallowed so the process still ends quietly.
 */
using MivaVex.SPDocKit.Business;
using MivaVex.SPDocKit.Business.DescriptionFiles;
using MivaVex.SPDocKit.Business.EventLog;
using MivaVex.SPDocKit.Business.Service;
using MivaVex.SPDocKit.Business.Settings;
using MivaVex.SPDocKit.Business.Utilities;
using MivaVex.SPDocKit.Business.Utilities.Synchronization;
using MivaVex.SPDocKit.UserControls.Utilities;
using MivaVex.SPCommon;
using System;
using System.IO;
using System.Linq;
using Console = MivaVex.SPDocKit.Business.Utilities.Console;

namespace MivaVex.SPDocKit.Collector
{
    public class Program
    {
        /// <summary>
        /// Set only by /log and read by all three methods to decide whether progress and error
        /// details go to the console.
        /// </summary>
        public static bool _additonalLogging;

        static void Main(string[] args)
        {
            try
            {
                bool restartServiceUp = false;
                bool createSnapshotRun = false;
                bool help = false;

                MivaVex.Common.WindowsEventLog.EventLogManagerBase.Source = MivaVex.SPDocKit.Business.AppProperties.ApplicationNameAbbreviated;
                MivaVex.Common.WindowsEventLog.EventLogManagerBase.EventThrownFrom = AppProperties.ApplicationNameAbbreviated + " Collector";
                AppProperties.SetServiceExecution(MivaVex.SPDocKit.Business.Enums.ApplicationExecutionContextEnum.Server);

                // With no arguments nothing runs; Main just returns.
                if (args.Length == 0)
                {
                    help = true;
                }

                // Matching ignores case through ToLower. Any unknown argument is reported and sets
                // help, so "/cs /x" prints the unknown argument and takes no snapshot.
                foreach (string s in args)
                {
                    if (s.ToLower() == "/rs")
                    {
                        restartServiceUp = true;
                    }
                    else if (s.ToLower() == "/cs")
                    {
                        createSnapshotRun = true;
                    }
                    else if (s.ToLower() == "/log")
                    {
                        _additonalLogging = true;
                        AppSettingsManager.Refresh();
                    }
                    else
                    {
                        Console.Write("Unknown argument: " + s);
                        help = true;
                    }
                }

                if (help)
                {
                    // Usage text is shown only when /log was also given. For example, "/x /log"
                    // prints both the unknown-argument line and the usage, while "/x" prints only
                    // the unknown-argument line.
                    if (_additonalLogging)
                    {
                        Console.Write("Supported arguments are: \n/rs - restart service\n/cs - create snapshot\n/log - log actions");
                    }

                    return;
                }

                // /rs is checked first, so "/rs /cs" only starts the service.
                if (restartServiceUp)
                {
                    restartService();
                }
                else if (createSnapshotRun)
                {
                    AppSettingsManager.Refresh();
                    // The image and difference-document factories from the user-controls layer are
                    // registered before createSnapshot runs, so snapshot work that needs them can
                    // find a default.
                    MivaVex.SPDocKit.Business.ScheduleImageFactory.RegisterDefaultImageFactory(new MivaVex.SPDocKit.UserControls.Utilities.ScheduleImageFactory());
                    DifferenceDocumentFactory.RegisterDefaultDifferenceDocumentGenerator(new MivaVex.SPDocKit.UserControls.Utilities.DifferenceDocumentGenerator());

                    Console.Write("Collector is initializing");

                    AppSettingsManager.Refresh();

                    string snapDir = AppSettingsManager.SnapshotsDirectory;
                    Console.Write(string.Format("Snapshot directory location: {0}", snapDir));

                    // Makes sure the configured snapshot directory exists before the snapshot
                    // step, even when the service turns out to be disabled.
                    if (!System.IO.Directory.Exists(snapDir))
                    {
                      System.IO.Directory.CreateDirectory(snapDir);
                    }

                    Console.Write(string.Format("Snapshot service enabled: {0}", AppSettingsManager.SnapshotServiceEnabled));

                    // When snapshots are disabled, /cs ends after printing the directory and the
                    // enabled flag.
                    if (AppSettingsManager.SnapshotServiceEnabled)
                    {
                        createSnapshot();                      
                    }
                }

                if (_additonalLogging)
                {
                  Console.Write("Collector is exiting...");
                }
            }
            catch (Exception exc)
            {
              // The inner try with an empty catch keeps a failure in console or event-log writing
              // from escaping Main.
              try
              {
                    if (_additonalLogging)
                    {
                        Console.Write(exc.ToString());
                    }

                using (EventLogManager logManager = new EventLogManager())
                {
                    logManager.WriteException(exc);
                }
              }
              catch (Exception)
              {
              }
            }
        }

        private static void restartService()
        {
            try
            {
              if (_additonalLogging)
              {
                Console.Write("Trying to enter snapshot mutex...");
              }
              // The sync object is held for the whole StartService call and released when the
              // using block ends, which happens before the "exited" message.
              using (ServiceWorkingSync wsync = new ServiceWorkingSync())
              {
                  if (_additonalLogging)
                  {
                    Console.Write("Snapshot mutex entered.");
                    Console.Write("Restarting service...");
                  }

                  ServiceControllerHost serviceHost = new ServiceControllerHost();
                  ServiceOperationResult res = serviceHost.StartService(MivaVex.SPDocKit.Business.AppProperties.SnapshotServiceName);

                  // A failed start comes back in the result instead of as an exception, so it
                  // reaches the console only with /log and never reaches the event log.
                  if (res.Success)
                  {
                    if (_additonalLogging)
                    {
                      Console.Write("Service restarted.");
                    }
                  }
                  else
                  {
                    if (_additonalLogging)
                    {
                      Console.Write("Error: " + res.ErrorMessage);
                    }
                  }
              }
              if (_additonalLogging)
              {
                Console.Write("Snapshot mutex exited.");
              }
            }
            catch (Exception exc)
            {
              // Exceptions here go only to the event log; unlike Main, nothing is printed even
              // with /log.
              try
              {
                using (EventLogManager logManager = new EventLogManager())
                {
                  logManager.WriteException(exc);
                }
              }
              catch (Exception)
              {
              }
            }
        }

        /// <summary>
        /// Returns the loaded description, or null when the farm is not reachable or an exception
        /// occurs. Main ignores the return value.
        /// </summary>
        private static FarmDescription createSnapshot()
        {
            FarmDescription fd = null;

            try
            {
                Console.Write("Snapshot creation started");
                OperationsCommon operations = SharepointOperationsResolver.GetOperations();

                Console.Write(string.Format("Farm exists: {0}", operations.FarmExists));

                // When FarmExists is false, an error entry is written to the event log and null is
                // returned.
                if (operations.FarmExists)
                {
                    Console.Write("Farm loading started. This can take a while, check the Windows Event Viewer for exceptions during load.");

                    // GetTempFileName creates a uniquely named empty file. Its path serves as the
                    // snapshot location for both the save and the reload, and the file is deleted
                    // afterwards if it still exists.
                    string tempFile = System.IO.Path.GetTempFileName();
                    Console.Write(string.Format("Saving description to temp file: {0}", tempFile));
                    DescriptionManager.Instance.SaveDescriptionFile(fd, new SnapshotLocation() { Path = tempFile });
                    Console.Write(string.Format("Loading from temp file: {0}", tempFile));
                    fd = DescriptionManager.Instance.GetFarmDescription(new SnapshotLocation() { Path = tempFile }, true);
                    Console.Write(string.Format("Loaded new farm description from temp file: {0}", fd != null));

                    if (System.IO.File.Exists(tempFile))
                    {
                        System.IO.File.Delete(tempFile);
                        Console.Write("Deleting temp file");
                    }
                }
                else
                {
                    using (EventLogManager logManager = new EventLogManager())
                    {
                        logManager.WriteError("The service user does not have privileges to load the current farm or the SQL Server is offline!");
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are always printed and logged but not rethrown, so Main's catch block
                // is not reached from here.
                Console.Write(string.Format("Exception during snapshot creation: {0}\n{1}", exc.Message, exc.StackTrace));
                using (EventLogManager logManager = new EventLogManager())
                {
                    logManager.WriteException(exc);
                }
            }
            return fd;
        }
    }
}
