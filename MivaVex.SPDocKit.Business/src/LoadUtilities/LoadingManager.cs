/*
 * Runs one farm snapshot load on a background thread: StartLoad starts it and WaitForLoadingEnd
 * joins it. The load checks that the farm exists, builds a FarmDescription from the load options
 * and the command flag, and saves it under the snapshots directory. Any exception is written to
 * the event log instead of reaching the caller.
 */
using System;
using System.IO;
using System.Threading;
using MivaVex.SPCommon;
using MivaVex.SPDocKit.Business.DescriptionFiles;
using MivaVex.SPDocKit.Business.EventLog;
using MivaVex.SPDocKit.Business.Settings;

namespace MivaVex.SPDocKit.Business.LoadUtilities
{
    /// <summary>
    /// Loads a snapshot of the farm on a thread of its own and saves its description file in the
    /// snapshots folder.
    /// </summary>
    public class LoadingManager
    {
        private readonly SPCommon.LoadOptions.LoadOptions _loadOptions;
        private readonly bool _isCommand;
        private Thread _thread;

        public LoadingManager(SPCommon.LoadOptions.LoadOptions loadOptions, bool isCommand)
        {
            _loadOptions = loadOptions;
            _isCommand = isCommand;
        }

        public void StartLoad()
        {
            // A background thread doesn't keep the process alive, so a process that exits without
            // WaitForLoadingEnd ends the load unfinished.
            _thread = new Thread(load) { IsBackground = true };
            _thread.Start();
        }

        public void WaitForLoadingEnd()
        {
            // Before StartLoad there is no thread, and this returns at once.
            if (_thread != null)
            {
                _thread.Join();
            }
        }

        private void load()
        {
            try
            {
                OperationsCommon operations = SharepointOperationsResolver.GetOperations();
                if (!operations.FarmExists)
                {
                    throw new InvalidOperationException("The farm cannot be loaded: this server is not joined to a farm, or its configuration database cannot be read.");
                }

                var description = new FarmDescription
                {
                    FarmId = operations.FarmId,
                    CreatedOn = DateTime.Now,
                    IsManual = _isCommand,
                    FarmSettings = _loadOptions.FarmSettings,
                    SiteUrls = _loadOptions.SiteUrls
                };

                // The name is built from CreatedOn to the second in 24-hour time, so two loads
                // within the same second get the same file name.
                string file = Path.Combine(AppSettingsManager.SnapshotsDirectory, string.Format("Snapshot_{0:yyyyMMdd_HHmmss}.xml", description.CreatedOn));
                DescriptionManager.Instance.SaveDescriptionFile(description, new SnapshotLocation { Path = file });
            }
            catch (Exception exception)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(exception);
                }
            }
        }
    }
}
