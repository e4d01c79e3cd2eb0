/*
 * Stores and reads scheduled system jobs in the SystemJobs table, where each row is keyed by the
 * integer value of a PersistedJobTypeEnum member, and writes log rows to SystemJobsLogs. Each
 * public method opens its own short-lived SSMEntities context, so calls share no in-memory state.
 * On save, a Schedule is flattened into a period type, a recurrence count and a JSON parameter
 * blob, and on load it is rebuilt from them. Times go to the database in UTC and come back as
 * local time. MarkStarted and MarkCompleted move a job between the Idle and InProgress steps, and
 * ResetJobsState returns every known job to Idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.SystemJobs;
using MivaVex.Standard.Time.Enums;
using Newtonsoft.Json;
using Z.EntityFramework.Plus;

namespace MivaVex.SecurityManager.Repository
{
    public class PersistedSystemJobRepository : IPersistedSystemJobRepository
    {
        public List<SystemJobInfo> GetAllSystemJobs()
        {
            using (var ctx = new SSMEntities())
            {
                var allJobs = getSystemJobIds();

                // Only rows whose ID matches a defined enum member are returned, so rows with
                // other IDs are ignored. ToList runs the query before Select because
                // mapSystemJobInfo is a C# method that cannot be translated to SQL.
                return ctx.SystemJobs.Where(x => allJobs.Contains(x.ID)).ToList().Select(mapSystemJobInfo).ToList();
            }
        }

        public SystemJobInfo GetPersistedJob(PersistedJobTypeEnum jobType)
        {
            using (var ctx = new SSMEntities())
            {
                var job = ctx.SystemJobs.FirstOrDefault(x => x.ID == (int)jobType);
                if (job == null)
                {
                    // A missing row throws with the entity name and numeric ID instead of
                    // returning null.
                    throw new EntityNotFoundException("SystemJob", (int)jobType);
                }
                return mapSystemJobInfo(job);
            }
        }

        /// <summary>
        /// Builds the in-memory job description. IsPersisted, IsSimpleSingleServerJob and
        /// LogLifecycleEventsEnabled are fixed to true for every row. LastOperationTime, which
        /// MarkCompleted writes in UTC, is converted back to local time.
        /// </summary>
        private SystemJobInfo mapSystemJobInfo(SystemJob systemJob)
        {
            return new SystemJobInfo
            {
                Enabled = systemJob.Enabled,
                LastExecuted = systemJob.LastOperationTime.ToLocalTime(),
                IsSimpleSingleServerJob = true,
                ForceStart = systemJob.ForceStart,
                Identifier = (PersistedJobTypeEnum)systemJob.ID,
                IsPersisted = true,
                LogLifecycleEventsEnabled = true,
                Name = systemJob.Name,
                Schedule = getSchedule(systemJob),
                JobFactory = null // No factory.
            };
        }

        /// <summary>
        /// Collects the integer value of every PersistedJobTypeEnum member, used to limit queries
        /// and bulk updates to jobs the enum defines.
        /// </summary>
        private List<int> getSystemJobIds()
        {
            return Enum.GetValues(typeof(PersistedJobTypeEnum)).Cast<PersistedJobTypeEnum>().Select(x => (int)x).ToList();
        }

        /// <summary>
        /// Reverses SetJobSchedule, rebuilding a Schedule from the stored type, recurrence, UTC
        /// start time and JSON parameters.
        /// </summary>
        private Schedule getSchedule(SystemJob job)
        {
            DateTime startTime = job.ScheduleStartTime.ToLocalTime();
            MaintenancePeriodEnum scheduleType = job.ScheduleType;
            int period = job.ScheduleRecurrence;

            ScheduleDTO moreParams = new ScheduleDTO();
            // A null parameter column leaves an empty ScheduleDTO, so the optional day fields
            // below stay null.
            if (job.ScheduleParameters != null)
            {
                moreParams = JsonConvert.DeserializeObject<ScheduleDTO>(job.ScheduleParameters);
            }

            switch (scheduleType)
            {
                case MaintenancePeriodEnum.Monthly:
                    // A monthly row without DayOfMonth breaks out of the switch and ends in
                    // ArgumentOutOfRangeException, as does any unlisted ScheduleType value.
                    if (moreParams.DayOfMonth != null)
                        return new MonthlySchedule(startTime, true, false, WeeksOfMonthEnum.None, DaysOfWeekEnum.All, moreParams.DayOfMonth.Value, period, ScheduleBehaviorEnum.Default);
                    break;
                case MaintenancePeriodEnum.Weekly:
                    if (moreParams.DaysOfWeek != null)
                        return new WeeklySchedule(startTime, period, moreParams.DaysOfWeek.Value, ScheduleBehaviorEnum.Default);
                    break;
                case MaintenancePeriodEnum.Daily:
                    // Daily schedules fall back to all days of the week when no days were stored,
                    // so a daily row without parameters still loads.
                    if (moreParams.DaysOfWeek != null)
                        return new DailySchedule(startTime, period, moreParams.DaysOfWeek.Value, ScheduleBehaviorEnum.Default);
                    else
                        return new DailySchedule(startTime, period, DaysOfWeekEnum.All, ScheduleBehaviorEnum.Default);
                case MaintenancePeriodEnum.Hourly:
                    return new HourlySchedule(startTime, period);
                case MaintenancePeriodEnum.Minutely:
                    return new MinutelySchedule(startTime, period);
                // The recurrence column is ignored for one-time schedules, matching the 0 that
                // SetJobSchedule writes for them.
                case MaintenancePeriodEnum.None:
                    return new OneTimeSchedule(startTime);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Uses the same lookup and not-found rule as GetPersistedJob but returns only the rebuilt
        /// schedule.
        /// </summary>
        public Schedule GetJobSchedule(PersistedJobTypeEnum jobType)
        {
            using (var ctx = new SSMEntities())
            {
                var job = ctx.SystemJobs.FirstOrDefault(x => x.ID == (int)jobType);
                if (job == null)
                {
                    throw new EntityNotFoundException("SystemJob", (int)jobType);
                }
                return getSchedule(job);
            }
        }

        public void SetJobSchedule(PersistedJobTypeEnum jobType, Schedule schedule)
        {
            using (var ctx = new SSMEntities())
            {
                var db = ctx.SystemJobs.FirstOrDefault(x => x.ID == (int)jobType);
                if (db == null)
                {
                    throw new EntityNotFoundException("SystemJob", (int)jobType);
                }

                MaintenancePeriodEnum maintenancePeriod;
                int period;

                var moreParams = new ScheduleDTO();

                // The start time is converted only when written, and ToUniversalTime treats an
                // Unspecified-kind value as local time.
                var startTime = schedule.StartTime;

                // Each case maps the schedule type to a stored period type and recurrence. Monthly
                // and weekly also record ScheduleType and their day field in the JSON parameters,
                // which getSchedule needs in order to rebuild them.
                switch (schedule)
                {
                    case MonthlySchedule monthly:
                        maintenancePeriod = MaintenancePeriodEnum.Monthly;
                        period = monthly.RecurrencePeriod;
                        moreParams.ScheduleType = ReportSetScheduleTypeEnum.Monthly;
                        moreParams.DayOfMonth = monthly.DaysOfMonth;
                        break;
                    case WeeklySchedule weekly:
                        maintenancePeriod = MaintenancePeriodEnum.Weekly;
                        period = weekly.RecurrancePeriod;
                        moreParams.ScheduleType = ReportSetScheduleTypeEnum.Weekly;
                        moreParams.DaysOfWeek = weekly.DaysOfWeek;
                        break;
                    case DailySchedule daily:
                        maintenancePeriod = MaintenancePeriodEnum.Daily;
                        period = daily.RecurrencePeriod;
                        moreParams.DaysOfWeek = daily.DaysOfWeek;
                        break;
                    case HourlySchedule hourly:
                        maintenancePeriod = MaintenancePeriodEnum.Hourly;
                        period = hourly.RecurrencePeriod;
                        break;
                    case MinutelySchedule minutely:
                        maintenancePeriod = MaintenancePeriodEnum.Minutely;
                        period = minutely.RecurrencePeriod;
                        break;
                    case OneTimeSchedule _:
                        maintenancePeriod = MaintenancePeriodEnum.None;
                        period = 0;
                        break;
                    // Any other Schedule type is rejected before anything is assigned, so the row
                    // stays unchanged.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                db.ScheduleStartTime = startTime.ToUniversalTime();
                db.ScheduleType = maintenancePeriod;
                db.ScheduleRecurrence = period;
                // Hourly, minutely and one-time schedules store an empty ScheduleDTO here. A daily
                // schedule stores its days of week, so its day-of-week restriction survives a
                // save and reload.
                db.ScheduleParameters = JsonConvert.SerializeObject(moreParams);

                // SaveChanges is needed here because db is a tracked entity changed in memory,
                // unlike the batch Update calls in the methods below.
                ctx.SaveChanges();
            }
        }

        public void ResetJobsState()
        {
            using (var ctx = new SSMEntities())
            {
                var agentJobIds = getSystemJobIds();

                // The Z.EntityFramework.Plus Update issues one UPDATE statement straight to the
                // database. It sets every known job to Idle and clears ForceStart without loading
                // the rows.
                ctx.SystemJobs.Where(x => agentJobIds.Contains(x.ID)).Update(x => new SystemJob { JobStep = JobStepEnum.Idle, ForceStart = false });
                ctx.SaveChanges();
            }
        }

        public bool MarkStarted(object systemJobId)
        {
            using (var ctx = new SSMEntities())
            {
                // The Idle condition makes this a claim: the single UPDATE changes the row only if
                // the job is still Idle, and true is returned only when a row changed. A job
                // already InProgress, or an ID with no row, yields false. The machine name and UTC
                // start time of the claim are recorded, and ForceStart is cleared.
                return ctx.SystemJobs.Where(x => x.ID == (int)systemJobId && x.JobStep == JobStepEnum.Idle).
                        Update(x => new SystemJob { OperationStartedOn = DateTime.UtcNow, JobStep = JobStepEnum.InProgress, OperationInProgressOn = Environment.MachineName, ForceStart = false })
                       != 0;
            }
        }

        public void MarkCompleted(object systemJobId, DateTime completedAt)
        {
            using (var ctx = new SSMEntities())
            {
                // There is no Idle check here, so this also completes a job that was never marked
                // started. completedAt is stored in UTC and the machine name is cleared to an
                // empty string.
                ctx.SystemJobs.Where(x => x.ID == (int)systemJobId).
                    Update(x => new SystemJob { LastOperationTime = completedAt.ToUniversalTime(), JobStep = JobStepEnum.Idle, OperationInProgressOn = "", ForceStart = false });
            }
        }

        public void EnableSystemJob(PersistedJobTypeEnum job)
        {
            using (var ctx = new SSMEntities())
            {
                // A batch update that runs immediately. An ID with no row changes nothing and
                // raises no error.
                ctx.SystemJobs.Where(x => x.ID == (int)job).Update(x => new SystemJob { Enabled = true });
            }
        }

        public void DisableSystemJob(PersistedJobTypeEnum job)
        {
            using (var ctx = new SSMEntities())
            {
                // This follows the same immediate batch rule as EnableSystemJob, with no error for
                // a missing row.
                ctx.SystemJobs.Where(x => x.ID == (int)job).Update(x => new SystemJob { Enabled = false });
            }
        }

        public bool IsEnabled(PersistedJobTypeEnum job)
        {
            using (var ctx = new SSMEntities())
            {
                // Returns false both when the job is disabled and when no row exists for it.
                return ctx.SystemJobs.Any(x => x.ID == (int)job && x.Enabled);
            }
        }

        public void Log(IBasicSystemJobInfo job, JobLogCategoryEnum category, string message)
        {
            using (var ctx = new SSMEntities())
            {
                // Each call writes and saves its own row. The category is stored as its enum name,
                // and the job is recorded by Name, not by ID.
                ctx.SystemJobsLogs.Add(new SystemJobsLog
                {
                    CreatedOn = DateTime.UtcNow,
                    Status = category.ToString(),
                    SystemJob = job.Name,
                    Message = message
                });

                ctx.SaveChanges();
            }
        }
    }
}
