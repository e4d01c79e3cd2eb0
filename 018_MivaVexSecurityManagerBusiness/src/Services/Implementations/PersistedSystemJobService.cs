/*
 * Makes sure the SystemJobs table has a row for every value of PersistedJobTypeEnum, inserting
 * missing rows with default names and schedules, and otherwise passes job reads and state resets
 * to the repository. EnsureJobs goes through the enum's integer values, checks each against the
 * database, builds missing rows with initializeJobData and saves them all in one call. Some start
 * times come from global options, read synchronously through IGlobalOptionsService. Rows that
 * already exist are never changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.SystemJobs;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class PersistedSystemJobService : IPersistedSystemJobService
    {
        private readonly IPersistedSystemJobRepository _persistedSystemJobRepository;
        private readonly IGlobalOptionsService _globalOptionsService;

        public PersistedSystemJobService(IPersistedSystemJobRepository persistedSystemJobRepository, 
            IGlobalOptionsService globalOptionsService)
        {
            _persistedSystemJobRepository = persistedSystemJobRepository;
            _globalOptionsService = globalOptionsService;
        }
        
        /// <summary>
        /// If initializeJobData throws for any id, SaveChanges is never reached, so none of the new
        /// rows from that run are stored.
        /// </summary>
        public void EnsureJobs()
        {
            using (var dbContext = new SSMEntities())
            {
                foreach (var jobId in getSystemJobIds())
                {
                    // Runs one existence query per job id.
                    var ifJobExists = dbContext.SystemJobs.Any(x => x.ID == jobId);
                    if (!ifJobExists)
                    {
                        SystemJob systemJobToStore = initializeJobData(jobId);
                        dbContext.SystemJobs.Add(systemJobToStore);
                    }
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the fields shared by every job (inactive step, Never timestamps, enabled, empty
        /// strings), then the switch fills in the name and schedule for each job type.
        /// </summary>
        private SystemJob initializeJobData(int jobId)
        {
            PersistedJobTypeEnum jobEnum = (PersistedJobTypeEnum) jobId;
            SystemJob systemJobToStore = new SystemJob()
            {
                ID = jobId,
                JobStep = JobStepEnum.Invactive,
                LastOperationTime = DateTimeUtils.NeverValue,
                Enabled = true,
                OperationStartedOn = DateTimeUtils.NeverValue,
                LastSeenAlive = DateTimeUtils.NeverValue,
                OperationInProgressOn = "",
                StartArgument = "",
            };
    
            // Jobs whose case does not set Enabled keep the true from the initializer. The default
            // case throws, so every enum value needs a case here or EnsureJobs fails.
            switch (jobEnum)
            {
                case PersistedJobTypeEnum.ScheduledReports:
                    // Blocks until the option read finishes, and only its hour and minute are used
                    // below.
                    var sendScheduledReportTime = _globalOptionsService.GetOption_DateTime(OptionIDEnum.TimeOfDayToSendReports).GetAwaiter().GetResult();
                    systemJobToStore.Name = "Scheduled Reports";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.Enabled = true;
                    // Example: with the default 08:00 and a UTC+2 local zone, this gives today
                    // 08:00 local time, stored as 06:00 UTC.
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(sendScheduledReportTime.Hour).AddMinutes(sendScheduledReportTime.Minute).ToUniversalTime();
                    break;
                case PersistedJobTypeEnum.AuditLogCollector:
                    systemJobToStore.Name = "Audit Log Collector";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Minutes;
                    systemJobToStore.ScheduleRecurrence = 15;
                    systemJobToStore.Enabled = true;
                    // The first run is six minutes after the row is built, then every 15 minutes.
                    systemJobToStore.ScheduleStartTime = DateTime.UtcNow.AddMinutes(6);
                    break;
                case PersistedJobTypeEnum.AuditLogDataRetention:
                    systemJobToStore.Name = "Audit Log Data Retention";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    // Today's 04:00 local time is converted to UTC, and this can already be in the
                    // past when the row is inserted later in the day.
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(4).ToUniversalTime();
                    break;
                case PersistedJobTypeEnum.AuditLogElasticDbWriter:
                    systemJobToStore.Name = "Audit Log Content Stats To DB Writer";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(3).ToUniversalTime();
                    break;
                case PersistedJobTypeEnum.FeatureUsage:
                    systemJobToStore.Name = "Feature Usage";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    // The first run is one hour after the row is built.
                    systemJobToStore.ScheduleStartTime = DateTime.UtcNow.AddHours(1);
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.ApplicationUpdateCheck:
                    systemJobToStore.Name = "Application Update Check";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(3).ToUniversalTime();
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.PermissionsReviewNotifier:
                    systemJobToStore.Name = "Permissions Review Notifier";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(8).ToUniversalTime();
                    // Limits the daily runs to working days through the ScheduleDTO parameters.
                    systemJobToStore.ScheduleParameters = JsonConvert.SerializeObject(new ScheduleDTO()
                    {
                        DaysOfWeek = DaysOfWeekEnum.WorkingDays,
                        ScheduleType = ReportSetScheduleTypeEnum.DayOfWeek,
                    });
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.EmailSender:
                    systemJobToStore.Name = "Email Sender";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Minutes;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.Enabled = true;
                    // UtcNow already has Utc kind, so ToUniversalTime does not change it.
                    systemJobToStore.ScheduleStartTime = DateTime.UtcNow.ToUniversalTime();
                    break;
                case PersistedJobTypeEnum.InactiveContentSiteOwnerJob:
                    systemJobToStore.Name = "Inactive Content Site Owner Job";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.Enabled = true;
                    // Example: with the default InactiveContentJobDelay of 10, this starts 10 work
                    // days from today (as DateTimeUtils.AddWorkDays counts them) at 09:00 local
                    // time, converted to UTC.
                    systemJobToStore.ScheduleStartTime = DateTimeUtils.AddWorkDays(DateTime.Today, _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentJobDelay).GetAwaiter().GetResult()).AddHours(9).ToUniversalTime();
                    systemJobToStore.ScheduleParameters = JsonConvert.SerializeObject(new ScheduleDTO()
                    {
                        DaysOfWeek = DaysOfWeekEnum.WorkingDays,
                        ScheduleType = ReportSetScheduleTypeEnum.DayOfWeek,
                    });
                    break;
                case PersistedJobTypeEnum.InactiveContentAdminSummary:
                    systemJobToStore.Name = "Inactive Content - Admin Summary";
                    // Runs weekly, with Monday given in the ScheduleDTO parameters.
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Weekly;
                    systemJobToStore.ScheduleParameters = JsonConvert.SerializeObject(new ScheduleDTO()
                    {
                        DaysOfWeek = DaysOfWeekEnum.Monday,
                        ScheduleType = ReportSetScheduleTypeEnum.Weekly,
                    });
                    systemJobToStore.ScheduleRecurrence = 1;
                    // Uses the same work-day delay as the site owner job, but at 10:00 local time.
                    systemJobToStore.ScheduleStartTime = DateTimeUtils.AddWorkDays(DateTime.Today, _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentJobDelay).GetAwaiter().GetResult()).AddHours(10).ToUniversalTime();
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.LicenseStatusRefresh:
                    systemJobToStore.Name = "License Status Refresh";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.Enabled = true;
                    systemJobToStore.ScheduleStartTime = DateTime.UtcNow.ToUniversalTime();
                    break;
                case PersistedJobTypeEnum.PolicyEnforcement:
                    systemJobToStore.Name = "Policy Enforcement";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.Enabled = true;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(12).ToUniversalTime();
                    systemJobToStore.ScheduleParameters = JsonConvert.SerializeObject(new ScheduleDTO()
                    {
                        DaysOfWeek = DaysOfWeekEnum.WorkingDays,
                        ScheduleType = ReportSetScheduleTypeEnum.DayOfWeek,
                    });
                    break;
                case PersistedJobTypeEnum.SyncWorkersDiagnostics:
                    systemJobToStore.Name = "Sync Workers Diagnostics";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Hours;
                    systemJobToStore.ScheduleRecurrence = 4;
                    // Unlike the other jobs, this is local midnight with no UTC conversion, and it
                    // then recurs every 4 hours.
                    systemJobToStore.ScheduleStartTime = DateTime.Today; // At the start of the day
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.IndexMaintenance:
                    systemJobToStore.Name = "Index Maintenance";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(4).ToUniversalTime();
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.ExternalUsersLastLoggedIn:
                    systemJobToStore.Name = "External Users Last Logged In";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Daily;
                    systemJobToStore.ScheduleRecurrence = 1;
                    systemJobToStore.ScheduleStartTime = DateTime.Today.AddHours(2).ToUniversalTime();
                    systemJobToStore.Enabled = true;
                    break;
                case PersistedJobTypeEnum.NotificationsDispatch:
                    systemJobToStore.Name = "Notifications Dispatch";
                    systemJobToStore.ScheduleType = MaintenancePeriodEnum.Minutes;
                    systemJobToStore.ScheduleRecurrence = 10;
                    // Starts now and repeats every 10 minutes.
                    systemJobToStore.ScheduleStartTime = DateTime.UtcNow.ToUniversalTime();
                    systemJobToStore.Enabled = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return systemJobToStore;
        }

        public SystemJobInfo GetPersistedJob(PersistedJobTypeEnum jobType)
        {
            return _persistedSystemJobRepository.GetPersistedJob(jobType);
        }

        public void ResetJobsState()
        {
            _persistedSystemJobRepository.ResetJobsState();
        }

        public List<SystemJobInfo> GetAllSystemJobs()
        {
            return _persistedSystemJobRepository.GetAllSystemJobs();
        }
        
        private List<int> getSystemJobIds()
        {
            // Lists every value of PersistedJobTypeEnum as its integer id, and these ids become
            // SystemJob primary keys.
            return Enum.GetValues(typeof(PersistedJobTypeEnum)).Cast<PersistedJobTypeEnum>().Select(x => (int) x).ToList();
        }
    }
}
