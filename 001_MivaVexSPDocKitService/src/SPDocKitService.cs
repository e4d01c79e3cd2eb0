/*
 * Runs as a Windows service with two timers. A 60-second timer checks the license and database
 * rules, re-reads the snapshot schedule and takes a snapshot when a scheduled time has just
 * passed. A 50-second timer writes a heartbeat row and keeps one background thread running the
 * configured system jobs, handing it one run per tick through the pending dictionary. Snapshot
 * creation, post-load subscription sending and farm server refresh each run in a new AppDomain
 * that is unloaded afterwards. Custom commands can force a snapshot, force the subscription job or
 * recheck the license, and any failed check stops the service. Progress goes to the system jobs
 * log table, the event log and an optional log file chosen with /l= at start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using MivaVex.Common.SystemJobs;
using MivaVex.Common.WindowsEventLog;
using MivaVex.SPCommon;
using MivaVex.SPCommon.Data;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPCommon.Enums;
using MivaVex.SPCommon.License;
using MivaVex.SPCommon.Maintenance;
using MivaVex.SPDocKit.Business;
using MivaVex.SPDocKit.Business.Activation;
using MivaVex.SPDocKit.Business.AppDomainWrappers;
using MivaVex.SPDocKit.Business.Data;
using MivaVex.SPDocKit.Business.EventLog;
using MivaVex.SPDocKit.Business.Installation;
using MivaVex.SPDocKit.Business.LoadUtilities;
using MivaVex.SPDocKit.Business.Maintenance;
using MivaVex.SPDocKit.Business.Maintenance.Analytics;
using MivaVex.SPDocKit.Business.Maintenance.SubscriptionJob;
using MivaVex.SPDocKit.Business.ServiceServer;
using MivaVex.SPDocKit.Business.Settings;
using MivaVex.SPDocKit.Business.Utilities;
using MivaVex.SPDocKit.Business.Utilities.Links;
using MivaVex.SPDocKit.Business.Utilities.Synchronization;
using System.Data.SqlClient;
using MivaVex.SPDocKit.Business.Maintenance.DatabaseAnalytics;
using MivaVex.SPDocKit.Business.Reports.ReportParameterStores;
using System.Configuration.Install;
using MivaVex.SPDocKit.Business.Maintenance.SearchAnalytics;
using MivaVex.SPDocKit.UserControls;
using MivaVex.SPDocKit.Business.Maintenance.DataRetentionJob;


namespace MivaVex.SPDocKit.Service
{
    public class SPDocKitService : ServiceBase, ISPDocKitService
    {
        #region Variables

        /// <summary>
        /// Maps the maintenance thread to a flag saying a run is due. The 50-second tick sets the
        /// flag and shouldRunJobExecutor reads and clears it, both under a lock on this dictionary.
        /// The tick clears the dictionary first, so at most one thread is listed.
        /// </summary>
        private readonly Dictionary<Thread, bool> _maintenancePending = new Dictionary<Thread, bool>();

        /// <summary>
        /// Schedule copies filled by readSettings and used by shouldSnapshotRun. The last-executed
        /// time is also rewritten after every snapshot attempt.
        /// </summary>
        private DateTime _snapshotLastexecuted;
        private DateTime _snapshotStartTime;
        private int _snapshotPeriod;
        private MaintenancePeriodEnum _snapshotPeriodType;

        /// <summary>
        /// Fires every 50 seconds to write the heartbeat and keep the system-job thread alive and
        /// fed.
        /// </summary>
        private System.Timers.Timer _maintenanceTimer;
        /// <summary>
        /// Long-lived background thread running doMaintenanceWork. It is recreated only when null
        /// or no longer alive.
        /// </summary>
        private Thread _mainMaintenanceThread;

        /// <summary>
        /// Snapshot schedule timer, set up in InitializeComponent with a 60-second interval.
        /// shouldSnapshotRun also uses that interval as the minimum execution window.
        /// </summary>
        private System.Timers.Timer timer;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// True while doWorkCreateSnapshot is running its snapshot sequence. Exposed through
        /// SnapshotWorkInProgress.
        /// </summary>
        private bool _workInProgress = false;
        /// <summary>
        /// Set briefly while doWorkCreateSnapshot enters its sequence. It is one of the two flags
        /// that make a second request return at once.
        /// </summary>
        private bool _hasPendingSnapshot = false;
        /// <summary>
        /// Guards createSnapshot against re-entry. It is set on entry and cleared only after
        /// CreateSnapshot returns in the child domain.
        /// </summary>
        private bool _snapshotCreationInProgress = false;
        #endregion Variables

        
        #region Service implementation code and methods

        public SPDocKitService()
        {
            this.InitializeComponent();
            // Assigned after InitializeComponent, so this name replaces the literal name set
            // there.
            this.ServiceName = AppProperties.SnapshotServiceNameAbbreviated;    
        }

        /// <summary>
        /// Scans the start arguments for the first one matching /l=path and sends that path to
        /// AdditionalLogging. Arguments that do not match are skipped.
        /// </summary>
        private static void SetupLoggingToFile(string[] args)
        {
            foreach (var argument in args)
            {
                // Group 4 is the path. If the value opens with ' or ", the conditional groups
                // require the same closing quote. An unquoted value ends at whitespace or at the
                // end of the string. Example: /l='svc.log' gives svc.log.
                var m = Regex.Matches(argument, "(?:\\/l=)(?:(')|(\")|())(.+?)(?(1)('))(?(2)(\"))(?(3)(\\s|$))");

                if (m.Count == 0)
                {
                    continue;
                }

                AdditionalLogging.SetPathToFile(m[0].Groups[4].Value.Trim());
                break;
            }
        }

        /// <summary>
        /// Startup order matters: create the snapshot folder, load settings, run the permission
        /// checks, then start both timers and the WCF server. A failed check returns before
        /// anything is started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            if (args.Any(x => x.Contains("/l")))
            {
                SetupLoggingToFile(args);
            }

            try
            {
                // Update the service state to Start Pending.

                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6) // Windows Vista = 6
                {
                    // On Windows NT 6 and later, asks the service control manager for 120000 ms
                    // (two minutes) of extra start time, since the database and license checks can
                    // be slow.
                    RequestAdditionalTime(120000);
                }

                // Created and wired here but only started after isServiceAllowedToRun passes.
                this._maintenanceTimer = new System.Timers.Timer(50000);
                this._maintenanceTimer.Elapsed += this._maintenanceTimer_Elapsed;

                string snapshotFolder = AppSettingsManager.SnapshotsDirectory;


                // Creates the snapshots directory if it is missing, so later snapshot writes have
                // a target.
                if (!Directory.Exists(snapshotFolder))
                {
                    Directory.CreateDirectory(snapshotFolder);
                }
                // Must run before isServiceAllowedToRun and before either timer starts, so the
                // schedule fields are filled.
                readSettings();

                // isServiceAllowedToRun has already called Stop() and logged the reason when it
                // returns false.
                if (!isServiceAllowedToRun()) // Stopping service
                {
                    return;
                }
                this.timer.Start();
                this._maintenanceTimer.Start();

                var licenseStatus = L.Stat();

                // Only a trial license produces a start-up entry, which shows the remaining days.
                if (licenseStatus == LSE.InTrial)
                {
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry(string.Format("Trial period, days remaining: {0}.", L.RemD), EventLogEntryType.Information,
                                                    TracingLevelEnum.Off);
                    }
                }

                // Start ISPDocKitService wcf server
                ServiceServer.Default.Start(this);

                Business.Utilities.Console.Write("Service started.");

                writeToLogServiceStarted();
            }
            catch (Exception ex)
            {
                // Any start-up exception is written to the file log and the event log, and then
                // the service stops itself.
                string message = string.Format(AppProperties.ApplicationNameAbbreviated + " Service failed on startup.\n\n{0}\n{1}",
                                               ex.Message, ex.StackTrace);

                AdditionalLogging.Instance.LogMessage(message);

                // Log event to eventlog 
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteEntry(message, EventLogEntryType.Error);
                }
                this.Stop();
            }
        }

        /// <summary>
        /// Runs every 50 seconds. After the gates, it sends a heartbeat, builds or rebuilds the job
        /// thread when needed, and marks one pending run for the current thread.
        /// </summary>
        void _maintenanceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Before the database is configured there is nothing to maintain, so the tick does
            // nothing.
            if (!AppProperties.DatabaseConfigured)
            {
                return;
            }

            if (!this.isServiceAllowedToRun())
            {
                return;
            }


            // The heartbeat is written before the thread check, so it goes out on every tick that
            // passes the gates.
            notifyServiceAlive();

            // While the existing thread is alive it keeps its executor. The job list below is
            // built only when a new thread is created.
            if (this._mainMaintenanceThread == null || !this._mainMaintenanceThread.IsAlive)
            {
                // Background, so it does not keep the process alive at shutdown. Below-normal
                // priority, so job work yields to the service's other threads.
                this._mainMaintenanceThread = new Thread(this.doMaintenanceWork)
                             {
                                 IsBackground = true,
                                 Priority = ThreadPriority.BelowNormal
                             };

                // Job types are added only for system jobs that have a row in the repository. Each
                // missing row gives an event-log warning instead, so an unconfigured job is
                // skipped rather than failing.
                var systemJobCollection = new SystemJobExecutor();

                // Needs either a workstation client or a known farm id (not -1). Otherwise the
                // executor stays empty and a rights warning is logged.
                if (ApplicationProperties.IsSPDocKitClient || ApplicationProperties.FarmDbID != -1)
                {
                    using (var systemJobRepository = new SystemJobRepository())
                    {
                        // Each job id comes from SystemJobHelper.CalculateSystemJobID for its
                        // type. A null result means that job is not configured.
                        SystemJob systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.DataRetention));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(DataRetentionAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Data Retention system job is not configured. Please run the Configuration Wizard to fix this issue.",
                                    EventLogEntryType.Warning);
                            }
                        }

                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.GovernanceAgent));

                        // On a client, a missing Governance Agent job gives no warning. The other
                        // six job types warn in every case.
                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(GovernanceAgent));
                        }
                        else if (ApplicationProperties.IsSPDocKitClient == false)
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Governance Agent system job is not configured. Please run the Configuration Wizard to fix this issue.",
                                    EventLogEntryType.Warning);
                            }
                        }

                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.SendSubscriptions));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(SendSubscriptionsAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Send Subscriptions system job is not configured. Please run the Configuration Wizard to fix this issue.",
                                    EventLogEntryType.Warning);
                            }
                        }

                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.IndexMaintenance));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(IndexMaintenanceAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Index maintenance system job is not configured. Please run the Configuration Wizard to fix this issue.",
                                    EventLogEntryType.Warning);
                            }
                        }
                        
                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.SharePointAnalytics));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(AnalyticsAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "SharePoint Analytics system job is not configured.",
                                    EventLogEntryType.Warning);
                            }
                        }

                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.DatabaseAnalytics));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(DatabaseAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Database Analytics system job is not configured.",
                                    EventLogEntryType.Warning);
                            }
                        }

                        systemJob =
                            systemJobRepository.GetSystemJobByID(
                                SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.SearchAnalytics));

                        if (systemJob != null)
                        {
                            systemJobCollection.AddJobTypeToExecute(typeof(SearchAnalyticsAgent));
                        }
                        else
                        {
                            using (var eventLog = new EventLogManager())
                            {
                                eventLog.WriteEntry(
                                    "Search Analytics system job is not configured.",
                                    EventLogEntryType.Warning);
                            }
                        }
                    }
                }
                else
                {
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry("Unable to initialize system jobs. Check your service account rights.",
                                            EventLogEntryType.Warning);
                    }
                }

                // The executor is passed as the thread argument. doMaintenanceWork returns at once
                // if it is not a SystemJobExecutor.
                this._mainMaintenanceThread.Start(systemJobCollection);
            }

            // Clearing first drops entries for dead threads. Setting the flag again on every tick
            // means a run that lasts longer than one tick is followed by only one more run, not a
            // queue.
            lock (this._maintenancePending)
            {
                this._maintenancePending.Clear();
                this._maintenancePending[this._mainMaintenanceThread] = true;
            }
        }

        /// <summary>
        /// Sets Farms.ServiceLastSeenAlive to the SQL server time. A server service matches its
        /// farm id, a client matches its workstation id, and with neither nothing is written.
        /// Failures are logged and not rethrown, so a database outage does not break the tick.
        /// </summary>
        private static void notifyServiceAlive()
        {
            try
            {
                if (ApplicationProperties.FarmDbID != -1)
                {
                    DatabaseManagerBase.ExecuteCommand(30, 
                        "UPDATE [dbo].[Farms] SET [ServiceLastSeenAlive] = GETDATE() WHERE ID = @FarmID",
                        sqlManager =>
                        {
                            var command = sqlManager.Create();

                            command.Parameters.AddWithValue("@FarmID", ApplicationProperties.FarmDbID);

                            command.ExecuteNonQuery();
                        });
                }
                else if (ApplicationProperties.IsSPDocKitClient)
                {
                    DatabaseManagerBase.ExecuteCommand(30,
                        "UPDATE [dbo].[Farms] SET [ServiceLastSeenAlive] = GETDATE() WHERE SPDocKitWorkstationID = @SPDocKitWorkstationID",
                        sqlManager =>
                        {
                            var command = sqlManager.Create();

                            command.Parameters.AddWithValue("@SPDocKitWorkstationID", ApplicationProperties.WorkstationID);

                            command.ExecuteNonQuery();
                        });
                }
            }
            catch (Exception ex)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(ex, TracingLevelEnum.Off);
                }

                AdditionalLogging.Instance.LogMessage(ex.Message);
            }
        }

        /// <summary>
        /// Check if service can run, based on license, database setup, etc.
        /// </summary>
        private bool isServiceAllowedToRun()
        {
            // The checks run in a fixed order, and the first one that fails logs the reason, calls
            // Stop() and returns false. The order is: workstation client, expired license, expired
            // trial, consultant license, database reachability, database version.
            if (ApplicationProperties.IsSPDocKitClient)
            {
                string message = string.Format("{0} cannot be used on a workstation, service is stopping.", AppProperties.SnapshotServiceNameAbbreviated);

                AdditionalLogging.Instance.LogMessage(message);

                // Log event to eventlog 
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteEntry(message, EventLogEntryType.Warning);
                }

                Stop();
                  
                return false;
            }

            // The status from L.Stat() is compared against LSE values. Only Expired and
            // TrialExpired stop the service here, and InTrial passes.
            var licenseStatus = L.Stat();

            if (licenseStatus == LSE.Expired)
            {
                string message = string.Format("License expired, service is stopping.");

                AdditionalLogging.Instance.LogMessage(message);

                // Log event to eventlog
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteEntry(message, EventLogEntryType.Warning);
                }

                // Before stopping, records the license status in the farm database through
                // EnsureDbFarmLicenseStatus.
                ApplicationProperties.EnsureDbFarmLicenseStatus(AppProperties.DatabaseVersion);
                Stop();
                return false;
            }

            if (licenseStatus == LSE.TrialExpired)
            {
                string message = string.Format("Trial period expired, service is stopping.");

                AdditionalLogging.Instance.LogMessage(message);

                // Log event to eventlog
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteEntry(message, EventLogEntryType.Warning);
                }

                ApplicationProperties.EnsureDbFarmLicenseStatus(AppProperties.DatabaseVersion);
                Stop();
                return false;
            }


            // The consultant check applies only when License.Valid() is true.
            if (License.Valid())
            {
                if (License.IsConsultant)
                {
                    string noConsultantServiceMessage = string.Format("You cannot use service with consultant license, {0} is stopping.",
                        AppProperties.SnapshotServiceNameAbbreviated);

                    AdditionalLogging.Instance.LogMessage(noConsultantServiceMessage);

                    // Log event to eventlog 
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry(noConsultantServiceMessage, EventLogEntryType.Warning);
                    }

                    Stop();

                    return false;
                }
                
            }

            // With no database configured, the remaining database checks cannot apply, so the
            // service is allowed to run.
            if (!AppProperties.DatabaseConfigured)
            {
                return true;
            }
            // A configured but unreachable database stops the service. The message includes the
            // server and database names from the active connection.
            if (!ApplicationProperties.IsDbConfiguredAndAvailable())
            {
                string message =
                    string.Format("An error has occurred while connecting to the database server!\r\n"
                                  + "Database server: {1}\r\nDatabase: {2}\r\n\r\n{0} will now stop.", AppProperties.SnapshotServiceNameAbbreviated, DatabaseSettings.Instance.ActiveConnectionInfo.SQLServer, DatabaseSettings.Instance.ActiveConnectionInfo.Database);
                AdditionalLogging.Instance.LogMessage(message);

                // Log event to eventlog 
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteEntry(message, EventLogEntryType.Warning);
                }

                Stop();

                return false;
            }

            // The schema version this build expects is compared with the version recorded in the
            // database. Any difference in either direction stops the service.
            string proposedVersion = Install.DefaultParameters.DatabaseVersion;
            string installedVersion = SPDocKit.Business.AppProperties.DatabaseVersion;

            try
            {
                var proposedVersionObj = new Version(proposedVersion);
                var installedVersionObj = new Version(installedVersion);

                // A larger expected version means the database is behind. Example: expected 7.2.0
                // against installed 7.1.0 gives the older-database message.
                if (proposedVersionObj > installedVersionObj)
                {
                    string message =
                        string.Format(
                            "You are trying to connect to a older database than this application version supports!\r\n\r\nSupported version: {0}\r\nActual version: {1}\r\n\r\n{2} will now stop.",
                            proposedVersion,
                            installedVersionObj,
                            SPDocKit.Business.AppProperties.SnapshotServiceNameAbbreviated);

                    AdditionalLogging.Instance.LogMessage(message);

                    // Log event to eventlog 
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry(message, EventLogEntryType.Warning);
                    }

                    Stop();

                    return false;
                }



                // A smaller expected version means the database is newer than this build supports.
                if (proposedVersionObj < installedVersionObj)
                {
                    string message =
                        string.Format(
                            "You are trying to connect to a newer database than this application version supports!\r\n\r\nSupported version: {0}\r\nActual version: {1}\r\n\r\n{2} will now stop.",
                            proposedVersion,
                            installedVersionObj,
                            SPDocKit.Business.AppProperties.SnapshotServiceNameAbbreviated);

                    AdditionalLogging.Instance.LogMessage(message);

                    // Log event to eventlog 
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry(message, EventLogEntryType.Warning);
                    }


                    Stop();

                    return false;
                }

            }
            catch (Exception ex)
            {
                // The Version constructor throws on empty or malformed strings. That error is
                // logged, and the method still falls through to return true.
                using (var eventLog = new EventLogManager())
                {
                    string message = string.Format("Error occurred while checking database version.\r\n\r\nSupported version: {0}\r\nActual version: {1}\r\n\r\n",
                                                    proposedVersion,
                                                    installedVersion);
                    eventLog.WriteException(ex, true, message, TracingLevelEnum.Off);
                }
                AdditionalLogging.Instance.LogMessage(ex.Message);
            }

            return true;
        }

    
        /// <summary>
        /// Reads and clears the pending flag for the given thread in one locked step, so each tick
        /// allows at most one executor run. A thread not in the dictionary gets false.
        /// </summary>
        private bool shouldRunJobExecutor(Thread thread)
        {
            bool retVal = false;

            lock (this._maintenancePending)
            {
                if (_maintenancePending.ContainsKey(thread))
                {
                    retVal = _maintenancePending[thread];
                    _maintenancePending[thread] = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Loops for the life of the thread. It polls every 2 seconds and runs the executor once
        /// each time a tick has marked this thread pending and the database is available.
        /// </summary>
        private void doMaintenanceWork(object args)
        {
            var systemJobExecutor = args as SystemJobExecutor;

            if (systemJobExecutor == null)
            {
                return;
            }

            while (true)
            {
                // While idle, refreshes the shared worker-thread state so other code sees the
                // current in-progress workers.
                if (!this.shouldRunJobExecutor(Thread.CurrentThread) || !ApplicationProperties.IsDbConfiguredAndAvailable())
                {
                    Thread.Sleep(2000);

                    ServiceWorkersInProgressHelper.Instance.RefreshWorkerThreadState();
 
                    continue;
                }

                try
                {
                    // Exceptions other than ThreadAbortException are logged and the loop
                    // continues, so one failing job does not end the thread. The runtime rethrows
                    // ThreadAbortException at the end of its catch, which ends the loop.
                    systemJobExecutor.Execute();
                }
                catch (ThreadAbortException)
                {
                   
                }
                catch (Exception e)
                {
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteException(e);
                    }
                }
                finally
                {
                    // Forces a full collection after every executor run, whether it succeeded or
                    // not.
                    GC.Collect();
                }
                
            }
        }

        protected override void OnStop()
        {
            Business.Utilities.Console.Write("Service stopping.");
            // Stops the WCF endpoint started in OnStart, then logs the stop. The thread and timers
            // are not touched here.
            ServiceServer.Default.Stop();
            writeToLogServiceStopped();
        }

        /// <summary>
        /// Handles control codes sent to the service. Settings are re-read first, so each command
        /// acts on the current configuration. Codes not listed below only cause that refresh.
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);

            this.refreshAppSettings(); // Always get the latest config when using custom commands

            // Bypasses the schedule check, but doWorkCreateSnapshot still refuses if a snapshot is
            // under way or the snapshot service is disabled.
            if (command == ((int)CommandCodes.CreateSnapshot))
            {
                this.doWorkCreateSnapshot(true);
            }
            else if (command == ((int)CommandCodes.SendSubscriptions))
            {
                // Without a farm id (-1) there is no subscription job to flag.
                if (ApplicationProperties.FarmDbID == -1)
                {
                    return;
                }

                using (var systemJobRepository = new SystemJobRepository())
                {
                    var systemJob =
                        systemJobRepository.GetSystemJobByID(
                            SystemJobHelper.CalculateSystemJobID(SystemJobTypeEnum.SendSubscriptions));

                    if (systemJob != null)
                    {
                        // Sets ForceStart on the job row and commits it. The executor run that
                        // picks up the flag is expected to start it.
                        systemJob.ForceStart = true;
                        systemJobRepository.UnitOfWork.Commit();
                    }
                }

            }
            else if (command == ((int)CommandCodes.CheckLicenseNotExpired))
            {
                // Clears the cached license state before the checks run, so a changed license
                // takes effect and may stop the service.
                License.Reset();

                this.isServiceAllowedToRun();
            }


        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the snapshot timer with a 60-second interval and the timer_Elapsed handler. The
        /// ServiceName set here is overwritten by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.timer = new System.Timers.Timer();
            ((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
            this.timer.Enabled = true;
            this.timer.Interval = 60000D;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
            this.ServiceName = "SPDocKit Service";
            ((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
        }
                
        #endregion

        #region Snapshot runner methods
        /// <summary>
        /// True only while doWorkCreateSnapshot is inside its snapshot sequence.
        /// </summary>
        public bool SnapshotWorkInProgress
        {
            get { return _workInProgress; }
        }


        /// <summary>
        /// Creates a snapshot in a separate application domain.
        /// </summary>
        private void createSnapshot(bool isCommand = false)
        {
            // A call made while a snapshot is still being created returns without doing anything.
            if (this._snapshotCreationInProgress)
            {
                return;
            }

            this._snapshotCreationInProgress = true;

            AppDomain appDomain = null;
         
            try
            {
                // Creation of snapshot should be a heavy duty process,
                // because of high load on the SharePoint. Check if 
                // someone other heavy duty process (REST request, etc)
                // is currently executed, and if it is - wait for some time,
                // before creating the snapshot.
                using (new ServiceHeavyDutyProcessSync())
                {
                    // All work happens in a new AppDomain built from this domain's base path,
                    // config file and initializer. Unloading it later frees everything the load
                    // brought in.
                    string appDomainName = "MivaVex.Service.Snapshot";

                    var appDomainSetup = new AppDomainSetup
                    {
                        ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                        ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                        ApplicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName,
                        AppDomainInitializerArguments = AppDomainInitialize.GetArgumentsForAppDomainInit(),
                        AppDomainInitializer = AppDomainInitialize.Initialize
                    };

                    // CreateInstanceAndUnwrap returns a proxy, because the wrapper derives from
                    // MarshalByRefObject. Calls on it run inside the new domain.
                    appDomain = AppDomain.CreateDomain(appDomainName, null, appDomainSetup);
  
                    var snapshotProcessWrapper =
                        (SnapshotProcessWrapper)appDomain.CreateInstanceAndUnwrap(
                            typeof(SPDocKitService).Assembly.FullName,
                            typeof(SnapshotProcessWrapper).FullName);

                    // When the farm cannot be loaded, CanCreateSnapshot returns false and no
                    // snapshot is taken.
                    if (snapshotProcessWrapper.CanCreateSnapshot())
                    {
                        //This method is checking if there is a snapshot to do, on which urls, fix admins and create a snapshot part.
                        snapshotProcessWrapper.CreateSnapshot(isCommand);
                       
                        this._snapshotCreationInProgress = false; 
                    }

                }
            }
            catch (Exception exception)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(exception);
                }
            }
            finally
            {
                // Unloading happens even after an exception, so a failed snapshot does not leave
                // the domain loaded.
                if (appDomain != null)
                {
                    AppDomain.Unload(appDomain);
                }

                // The attempt time is saved whether the snapshot succeeded or not.
                // shouldSnapshotRun compares against this value, so a failed run is not retried
                // within the same window.
                using (new SaveAppSettingsScope())
                {
                    this._snapshotLastexecuted = DateTime.Now;
                    AppSettingsManager.SnapshotLastExecuted = this._snapshotLastexecuted;
                    AppSettingsManager.SaveOptions(false);
                }
            }
            
        }

        /// <summary>
        /// Runs inside the child domain. Both methods are called through the cross-domain proxy.
        /// </summary>
        private class SnapshotProcessWrapper : MarshalByRefObject
        {
            public bool CanCreateSnapshot()
            {
                OperationsCommon operations = SharepointOperationsResolver.GetOperations();

                // Returns false when no SharePoint operations object is found or the farm does not
                // exist. In that case it writes an error pointing to the service setup help link.
                if (operations == null || !operations.FarmExists)
                {

                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteError(
                            "The service user does not have privileges to load the current farm or the SQL Server is offline!\n" +
                            "For more information visit " +
                            LinkOpener.Default.GetLink(LinksEnum.GeneralServiceSetup) + ". ");
                    }

                    return false;
                }
                return true;           
            }


            public void CreateSnapshot(bool isCommand = false)
            {
                // Works on a copy, so the FarmSettings change below affects only this load and not
                // the stored options.
                SPCommon.LoadOptions.LoadOptions loadOptions = AppSettingsManager.LoadingOptions.Copy();

            
                // As we are using farm loading settings, this parameter value
                // must be changed only for exact this load.
                loadOptions.FarmSettings = loadOptions.FarmSettings || isCommand;

                // Options are validated first. ShouldLoad then decides whether anything remains to
                // load, and if not, only a warning is written.
                loadOptions.PerformOptionValidation();

                if (loadOptions.ShouldLoad())
                {
                    var loadingManager = new LoadingManager(loadOptions, isCommand);

                    writeToLogLoadStarted();

                    loadingManager.StartLoad();

                    // Blocks until the load finishes. The snapshot is therefore complete, and the
                    // log row follows, before createSnapshot unloads the domain.
                    loadingManager.WaitForLoadingEnd();

                    writeToLogLoadEnded();
                }
                else
                {
                    using (var eventLog = new EventLogManager())
                    {
                        eventLog.WriteEntry("Load options validation failed. There is nothing to load.", EventLogEntryType.Warning, TracingLevelEnum.Off);
                    }
                }
            }
        }
        #endregion

        #region Service JOB execution Methods

        /// <summary>
        /// Runs the recycler task. doWorkCreateSnapshot calls it after every snapshot attempt.
        /// </summary>
        private static void callForServiceRestart()
        {
            RecyclerScheduledTask recyclerScheduledTask = new RecyclerScheduledTask();
            recyclerScheduledTask.RunScheduledTask();
        }

        #endregion          

        #region Logging Methods

        /// <summary>
        /// Writing to logfile
        /// </summary>
        private static void writeToLog(string jobName, string status, string message, int? customTimeout = null)
        {
            // Writes one row to the system jobs log, for example job "Load", status "Info", and a
            // machine-prefixed message. Nothing is written when the database is unavailable, and
            // insert errors go to the event log instead.
            if (!ApplicationProperties.IsDbConfiguredAndAvailable())
            {
                return;
            }

            try
            {   
                using (var systemJobLogRepository = new SystemJobsLogRepository())
                {
                    // When set, customTimeout replaces the command timeout for this repository
                    // context. The start and stop rows pass 10.
                    if (customTimeout != null)
                    {
                        systemJobLogRepository.UnitOfWork.Context.CommandTimeout = customTimeout;
                    }

                    double memoryUsage = 0.0;

                    // Memory is recorded only when the LogMemoryUsageInServiceStatus option is on.
                    // Otherwise 0.0 is stored.
                    if (Options.GetOption_Bool(Options.OptionIDEnum.LogMemoryUsageInServiceStatus))
                    {
                        var currentProcess = Process.GetCurrentProcess();
                        // Converts the working set from bytes to MB using 1048576 bytes per MB.
                        // Example: 524288000 bytes gives 500.0.
                        var procMemorySizeInMB = currentProcess.WorkingSet64 / 1048576.0;
                        memoryUsage = procMemorySizeInMB;

                        currentProcess.Dispose();
                    }


                    systemJobLogRepository.Insert(jobName,
                                       status, message,
                                       DateTime.Now, memoryUsage);

                    systemJobLogRepository.UnitOfWork.Commit();
                }
            }
            catch (Exception ex)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Message format is "machine: name started.", logged under job "General" with a 10-unit
        /// command timeout.
        /// </summary>
        private static void writeToLogServiceStarted()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, AppProperties.SnapshotServiceNameAbbreviated + " started.");

            writeToLog("General", "Info", message, 10);

        }

        private static void writeToLogServiceStopped()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, AppProperties.SnapshotServiceNameAbbreviated + " stopped.");

            writeToLog("General", "Info", message, 10);
        }

        /// <summary>
        /// Writes the "Load ended." row. It is called from the child domain after the load
        /// finishes.
        /// </summary>
        private static void writeToLogLoadEnded()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, "Load ended.");


            writeToLog("Load", "Info", message);
        }

        private static void writeToLogLoadStarted()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, "Load started.");

            writeToLog("Load", "Info", message);
        }

        /// <summary>
        /// Start, error and end rows for the post-snapshot subscription step, all under job
        /// "Notifications".
        /// </summary>
        private static void writePostLoadEmailsStarted()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, "Sending immediate subscriptions and alerts.");

            writeToLog("Notifications", "Info", message);
        }

        private static void writePostLoadEmailsException(Exception ex)
        {
            writeToLog("Notifications", "Error", ex.ToString());
        }

        private static void writePostLoadEmailsEnded()
        {
            string machineName = Environment.MachineName;

            string message = string.Format("{0}: {1}", machineName, "Immediate subscriptions and alerts sent.");

            writeToLog("Notifications", "Info", message);
        }

        #endregion
   
        #region Email methods

        /// <summary>
        /// Writes a start row, sends post-load subscriptions only if the database is available, and
        /// writes the end row in finally, so a start row always has a matching end row.
        /// </summary>
        private void sendAlertsAndSubscriptions()
        {
            try
            {
                writePostLoadEmailsStarted();

                // Errors raised by the send are written both to the event log and as an "Error"
                // row in the jobs log.
                if (ApplicationProperties.IsDbConfiguredAndAvailable())
                {
                    try
                    {
                        this.sendPostLoadSubscriptions();
                    }
                    catch (Exception e)
                    {
                        using (var eventLog = new EventLogManager())
                        {
                            eventLog.WriteException(e);
                        }

                        writePostLoadEmailsException(e);
                    }
                }
            }
            finally
            {
                writePostLoadEmailsEnded();
            }
        }

        #endregion

        #region Timer related methods

        /// <summary>
        /// Returns the first scheduled time strictly after now, counting in periodValue steps of
        /// days or hours from startDate. A startDate still in the future is returned unchanged.
        /// Example: start 08:00, Hour, 6, now 15:30 gives 14:00 and then 20:00, so it returns
        /// 20:00.
        /// </summary>
        private static DateTime getNextDate(DateTime now, DateTime startDate, MaintenancePeriodEnum periodType, int periodValue)
        {
            var nextDate = new DateTime();
            if (startDate > now)
            {
                return startDate;
            }
            // Any period type other than Day or Hour leaves nextDate at default(DateTime).
            // periodValue must be positive for the loops to end.
            switch (periodType)
            {
                case MaintenancePeriodEnum.Day:
                    nextDate = startDate;
                    do
                    {
                        nextDate = nextDate.AddDays(periodValue);
                    } while (nextDate <= now);
                    break;
                case MaintenancePeriodEnum.Hour:
                    nextDate = startDate;
                    do
                    {
                        nextDate = nextDate.AddHours(periodValue);
                    } while (nextDate <= now);
                    break;
            }
            return nextDate;
        }
        #endregion

        #region General Methods

        /// <summary>
        /// Reloads the application settings and invalidates the cached report parameters. It then
        /// copies the schedule values into the fields that shouldSnapshotRun reads.
        /// </summary>
        private void readSettings()
        {

            AppSettingsManager.Refresh();
            ReportParameterStore.Instance.Invalidate();

  
            this._snapshotStartTime = AppSettingsManager.SnapshotStartTime;
            this._snapshotPeriod = AppSettingsManager.SnapshotPeriod;
            this._snapshotPeriodType = AppSettingsManager.SnapshotPeriodType;
            this._snapshotLastexecuted = AppSettingsManager.SnapshotLastExecuted;           
          
        }


        #endregion

        #region Timer and snapshot worker methods

        /// <summary>
        /// Runs every 60 seconds. It checks whether the service may run, re-reads the schedule and
        /// starts a snapshot when one is due. A failed check has already stopped the service.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            if (!isServiceAllowedToRun())
            {
                return;
            }

            this.refreshAppSettings();

            if (this.shouldSnapshotRun())
            {
                this.doWorkCreateSnapshot();
            }

        }

        /// <summary>
        /// Runs one snapshot sequence. The steps are snapshot, then alerts and subscriptions, then
        /// farm server refresh, with cleanup and the recycler task always afterwards. It refuses
        /// while another sequence is active or when the snapshot service is disabled in settings.
        /// </summary>
        private void doWorkCreateSnapshot(bool isCommand = false)
        {
            if (_workInProgress || _hasPendingSnapshot)
            {
                return;
            }

            if (!AppSettingsManager.SnapshotServiceEnabled)
            {
                return;
            }

            try
            {
                // Raised before any other work, so a concurrent caller sees it and returns. It is
                // cleared as soon as _workInProgress takes over.
                this._hasPendingSnapshot = true;

                try
                {
                    _workInProgress = true;

                    ServiceWorkersInProgressHelper.Instance.RegisterCurrentWorkerThread();

                    // From here only _workInProgress blocks new requests until the finally block
                    // resets it.
                    _hasPendingSnapshot = false;

                    createSnapshot(isCommand);

                    sendAlertsAndSubscriptions();

                    this.ensureEventCollectionServiceData();
                }
                finally
                {
                    ServiceWorkersInProgressHelper.Instance.RemoveCurrentWorkerThread();

                    _workInProgress = false;

                    // Runs after every attempt, after the worker thread is unregistered.
                    callForServiceRestart();
                }
            }
            catch (Exception exception)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(exception);
                }
            }
        }

        /// <summary>
        /// Returns true when a scheduled time falls inside the last executionWindow seconds and no
        /// attempt has been recorded since that time.
        /// </summary>
        private bool shouldSnapshotRun()
        {
            DateTime nowHourPrecise = DateTime.Now;

            // The window is period/24 of the period, in seconds. Hour gives period*150 s and Day
            // gives period*3600 s. Example: daily with period 1 gives 3600 s.
            double executionWindow = this._snapshotPeriod*1.0/24.0;

            if (this._snapshotPeriodType == MaintenancePeriodEnum.Hour)
            {
                executionWindow *= 60*60;
            }
            else if (this._snapshotPeriodType == MaintenancePeriodEnum.Day)
            {
                executionWindow = executionWindow*60*60*24;
            }

            // The window is raised to at least the 60-second timer interval, so a tick cannot step
            // over a due time.
            int serviceLoopInterval = (int) this.timer.Interval/1000;

            if (serviceLoopInterval > executionWindow)
            {
                executionWindow = serviceLoopInterval;
            }

            // Finds the first scheduled time after the window's start. If it differs from the next
            // time after now, a scheduled time lies in the window. Example: daily at 02:00, now
            // 02:30, window 1 h gives 02:00 today and 02:00 tomorrow.
            DateTime theNearestFromDate = getNextDate(
                nowHourPrecise.AddSeconds(-executionWindow),
                this._snapshotStartTime, this._snapshotPeriodType,
                this._snapshotPeriod);


            DateTime snapshotDueDate = getNextDate(nowHourPrecise,
                 this._snapshotStartTime, this._snapshotPeriodType,
                this._snapshotPeriod);

            // The last-executed check stops a second run for the same occurrence. After the 02:00
            // run is recorded, later ticks in the window return false.
            if ((theNearestFromDate != snapshotDueDate) && (this._snapshotLastexecuted < theNearestFromDate))
            {
                // If there is a execution interval configured and currently available.
                return true;
            }
            return false;
        }



        /// <summary>
        /// Runs only on a machine where SharePoint is installed. It refreshes the farm's server
        /// data in a child AppDomain that is unloaded afterwards, and failures are logged without
        /// being rethrown.
        /// </summary>
        private void ensureEventCollectionServiceData()
        {
            if (AppProperties.SharePointInstalledOnServer == false)
            {
                return; // Not a SharePoint server
            }	

            AppDomain appDomain = null;

            try
            {
                string appDomainName = "MivaVex.Service.ServerRefresher";

                var appDomainSetup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                    ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                    ApplicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName,
                    AppDomainInitializerArguments = AppDomainInitialize.GetArgumentsForAppDomainInit(),
                    AppDomainInitializer = AppDomainInitialize.Initialize
                };

                appDomain = AppDomain.CreateDomain(appDomainName, null, appDomainSetup);

                var serverRefresher =
                    (ServerRefresher)
                    appDomain.CreateInstanceAndUnwrap(typeof (ServerRefresher).Assembly.FullName,
                                                      typeof (ServerRefresher).FullName);


                // Runs inside the child domain through the proxy returned by
                // CreateInstanceAndUnwrap.
                serverRefresher.RefreshServersInFarm();                    
            }
            catch (Exception exception)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(exception);
                }
            }
            finally
            {
                if (appDomain != null)
                {
                    AppDomain.Unload(appDomain);
                }
            }
        }
   
        /// <summary>
        /// Sends subscriptions in a child AppDomain. It catches and logs its own errors and always
        /// unloads the domain.
        /// </summary>
        private void sendPostLoadSubscriptions()
        {

            AppDomain appDomain = null;

            try
            {

                string appDomainName = "MivaVex.Service.SendingPostLoadSubscriptions";

                var appDomainSetup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                    ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                    ApplicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName,
                    AppDomainInitializerArguments = AppDomainInitialize.GetArgumentsForAppDomainInit(),
                    AppDomainInitializer = AppDomainInitialize.Initialize
                };

                appDomain = AppDomain.CreateDomain(appDomainName, null, appDomainSetup);

                var subscriptionSender =
                    (SubscriptionSenderWrapper)appDomain.CreateInstanceAndUnwrap(typeof(SubscriptionSenderWrapper).Assembly.FullName,
                    typeof(SubscriptionSenderWrapper).FullName);

                // The sender is configured for the after-snapshot case before sending.
                subscriptionSender.SetConfigurationForImmediatelyAfterSnapshotCompletion();
                subscriptionSender.SendSubscriptions();

            }
            catch (Exception exception)
            {
                using (var eventLog = new EventLogManager())
                {
                    eventLog.WriteException(exception);
                }
            }
            finally
            {
                if (appDomain != null)
                {
                    AppDomain.Unload(appDomain);
                }
            }
        }

        #endregion


        #region OPTIONS

        /// <summary>
        /// Tries readSettings up to 3 times, retrying only on IOException. Other exceptions reach
        /// the caller. After three IO failures it returns quietly, and the schedule fields keep
        /// their last values.
        /// </summary>
        private void refreshAppSettings()
        {
            int retry = 3;

            while (retry > 0)
            {
                try
                {
                    retry--;
                    readSettings();
                }
                catch (IOException)
                {
                    // retry was already decremented at the start of the try, so continue starts
                    // the next attempt or ends the loop when none remain.
                    continue;
                }
                return;
            }
        }

        #endregion
    }
}
