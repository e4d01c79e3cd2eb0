/*
 * Schedules in-process background jobs on a single timer. Jobs are registered through the
 * EnsureJobExecuting overloads into a locked JobInfoCollection, and each registration or removal
 * calls checkSchedule, as does every timer tick. checkSchedule starts due or forced jobs and
 * re-arms the timer for the earliest future run. Each run goes to a pool task via runSystemJob,
 * where JobStateManager keeps a job from starting while its previous run is still marked running,
 * and stamps LastExecuted when the run ends. Start must be called for the timer to exist; before
 * that, registration starts due jobs but arms no wake-up.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs
{

    #region JobInfoCollection

    /// <summary>
    /// Set of registered jobs shared between callers and the timer thread. Every member takes
    /// _lock.
    /// </summary>
    class JobInfoCollection
    {
        private object _lock = new object();
        private HashSet<SystemJobInfo> _jobsToRun = new HashSet<SystemJobInfo>();


        public IEnumerable<SystemJobInfo> GetJobs()
        {
            lock (_lock)
            {
                return _jobsToRun.ToList();
            }
        }

        #region Add/Remove Methods
        /// <summary>
        /// Merges a registration into the set; the caller must hold _lock. When an equal job is
        /// already stored, the stored instance (found by Identifier) is updated in place rather
        /// than replaced, and LastExecuted only moves forward. For example, a stored 10:00 with an
        /// incoming 09:00 keeps 10:00, so re-registering a job cannot make it look overdue.
        /// </summary>
        private void addLockless(SystemJobInfo job)
        {
            if (_jobsToRun.Contains(job))
            {
                SystemJobInfo existingJob = _jobsToRun.First(x => x.Identifier.Equals(job.Identifier));

                if (job.LastExecuted > existingJob.LastExecuted)
                {
                    existingJob.LastExecuted = job.LastExecuted;
                }

                existingJob.Enabled = job.Enabled;
                existingJob.Schedule = job.Schedule;
                existingJob.JobFactory = job.JobFactory;
                existingJob.ForceStart = job.ForceStart;
            }
            else
            {
                _jobsToRun.Add(job);
            }
        }

        public void Add(SystemJobInfo job)
        {
            lock (_lock)
            {
                addLockless(job);
            }
        }

        public void Remove(object identifier)
        {
            lock (_lock)
            {
                _jobsToRun.RemoveWhere(x => x.Identifier.Equals(identifier));
            }
        }

        public void AddRange(IEnumerable<SystemJobInfo> jobs)
        {
            lock (_lock)
            {
                foreach (var job in jobs)
                {
                    addLockless(job);
                }
            }
        }

        /// <summary>
        /// Disabled jobs are dropped from the set outright, so a disabled job stays gone until it
        /// is registered again.
        /// </summary>
        public void PruneDisabled()
        {
            lock (_lock)
            {
                _jobsToRun.RemoveWhere(x => !x.Enabled);
            }
        }

        #endregion
    }
    #endregion


    public class JobManager : IJobManager, IDisposable
    {
        private readonly IJobFactory _jobFactory;
        private readonly IDateTimeProvider _dateTimeProvider;
        private System.Threading.Timer _timer;
        private JobInfoCollection _jobs = new JobInfoCollection();
        private JobStateManager _statemanager = new JobStateManager();



        public JobManager(IJobFactory jobFactory, IDateTimeProvider dateTimeProvider)
        {
            _jobFactory = jobFactory;
            _dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// The timer is created disarmed, with Infinite due time and period, and first fires only
        /// after checkSchedule calls Change. Calling Start again is a no-op while a timer exists;
        /// after Stop, a new timer is created.
        /// </summary>
        public void Start()
        {
            if (_timer == null)
                _timer = new System.Threading.Timer(checkScheduleTimerCallback, this, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            Dispose();
        }

        private static void checkScheduleTimerCallback(object state)
        {
            ((JobManager)state).checkSchedule();
        }

        /// <summary>
        /// Only jobs with IsSimpleSingleServerJob are accepted. The merge is followed by an
        /// immediate schedule check, so a job that is already due is started right away.
        /// </summary>
        public void EnsureJobExecuting(SystemJobInfo job)
        {
            if (!job.IsSimpleSingleServerJob)
                throw new NotSupportedException("Only simple jobs are supported");
            _jobs.Add(job);
            checkSchedule();
        }

        public void EnsureJobExecuting(string jobName, Standard.Scheduling.Schedule schedule, Func<IJob> jobFactory)
        {
            EnsureJobExecuting(new SystemJobInfo
            {
                Name = jobName,
                Schedule = schedule,
                JobFactory = jobFactory
            });
        }

        public void EnsureJobExecuting<T>(string jobName, Standard.Scheduling.Schedule schedule) where T : IJob, new()
        {
            EnsureJobExecuting(jobName, schedule, () => new T());
        }

        public void EnsureJobExecuting(string jobName, Standard.Scheduling.Schedule schedule, Action jobAction)
        {
            EnsureJobExecuting(new SystemJobInfo
            {
                Name = jobName,
                Schedule = schedule,
                JobFactory = () => new GenericJob(jobAction)
            });
        }

        /// <summary>
        /// Removes the job by Identifier and reschedules. If no jobs remain, the timer is left
        /// stopped.
        /// </summary>
        public void RemoveJob(object identifier)
        {
            _jobs.Remove(identifier);
            checkSchedule();
        }

        #region Core scheduling code
        /// <summary>
        /// Runs from registration, removal and each timer tick. The timer is stopped first so no
        /// tick fires while this pass runs, and the early return on an empty set leaves it stopped.
        /// </summary>
        private void checkSchedule()
        {
            _timer?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite); // Careful, course locking sutff below, be careful with deadlocks

            lock (_jobs)
            {
                _jobs.PruneDisabled();
                List<SystemJobInfo> allJobs = _jobs.GetJobs().ToList();

                if (!allJobs.Any())
                    return;

                DateTime now = _dateTimeProvider.Now;

                foreach (SystemJobInfo job in allJobs)
                {
                    // ForceStart starts a job off schedule. runSystemJob skips the job if it is
                    // still marked running.
                    if (job.Schedule.ShouldRun(now, job.LastExecuted) || job.ForceStart)
                        runSystemJob(job);
                }

                Dictionary<SystemJobInfo, DateTime> nextRunTimes = new Dictionary<SystemJobInfo, DateTime>();
                foreach (SystemJobInfo job in allJobs)
                {
                    nextRunTimes[job] = job.Schedule.NextRunTime(now);
                }

                allJobs.Sort((lhs, rhs) => nextRunTimes[lhs].CompareTo(nextRunTimes[rhs]));

                // Example: now is 12:00 and the next runs are A 11:59, B 12:05 and C 12:10. A
                // gives a non-positive delay and is removed from the collection. B arms the timer
                // with 5 minutes as both due time and period. The loop then returns without
                // looking at C, which is handled on a later pass.
                foreach (SystemJobInfo job in allJobs)
                {
                    TimeSpan untilExecution = nextRunTimes[job] - now;
                    if (untilExecution <= TimeSpan.Zero)
                    {
                        _jobs.Remove(job.Identifier);
                    }
                    else
                    {
                        _timer?.Change(untilExecution, untilExecution);
                        return;
                    }

                }
            }
        }
        #endregion

        #region Core running code

        /// <summary>
        /// Queues one run on a pool task without waiting for it. A failure while queuing is logged
        /// and swallowed, so checkSchedule goes on with the other jobs.
        /// </summary>
        private void runSystemJob(SystemJobInfo systemJobInfo)
        {
            try
            {
                // Read before MarkStarted, which resets ForceStart to false, so the context can
                // still report whether this run was out of schedule.
                bool isOutOfScheduleRun = systemJobInfo.ForceStart;
                // False when the job is already running here, when a persisted job's repository
                // refuses the start, or when marking throws.
                if (!_statemanager.MarkStarted(systemJobInfo))
                    return;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        IJobExecutionContext context = getExecutionContext(systemJobInfo, isOutOfScheduleRun);

                        try
                        {
                            if (systemJobInfo.LogLifecycleEventsEnabled)
                                context.Logger.Log(Base.Enums.JobLogCategoryEnum.Information, "Job Started");

                            IJob job;
                            // A per-job factory delegate takes precedence; otherwise the injected
                            // IJobFactory builds the job from its Identifier.
                            if (systemJobInfo.JobFactory != null)
                                job = systemJobInfo.JobFactory();
                            else
                                job = _jobFactory.CreateJob(systemJobInfo.Identifier);

                            if (job is IExtendedJob)
                                ((IExtendedJob)job).Context = context;
                            job.Execute();
                        }
                        catch (Exception ex)
                        {
                            context.Logger.LogException(ex);
                        }
                        finally
                        {
                            // This sits in finally so that a failing job is still removed from the
                            // running set and stamped. Otherwise it would stay marked running and
                            // MarkStarted would refuse every later start.
                            _statemanager.MarkCompleted(systemJobInfo);

                            if (systemJobInfo.LogLifecycleEventsEnabled)
                                context.Logger.Log(Base.Enums.JobLogCategoryEnum.Information, "Job Completed");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the job body, such as building the context or
                        // writing lifecycle entries, which would otherwise go unobserved on the
                        // task.
                        LogManager.WriteException(ex);
                    }
                }, System.Threading.Tasks.TaskCreationOptions.PreferFairness);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
            }
        }

        /// <summary>
        /// Persisted jobs log through PersistedJobLogger and all others through EventLogLogger.
        /// Assigning Logger sets the logger's Context back to this context, and the logger reads
        /// JobInfo through it when it writes.
        /// </summary>
        private IJobExecutionContext getExecutionContext(SystemJobInfo jobInfo, bool isOutOfScheduleRun)
        {
            return new DefaultExecutionContext
            {
                Logger = jobInfo.IsPersisted ? (IJobExecutionLogger)new PersistedJobLogger() : new EventLogLogger(),
                JobInfo = jobInfo,
                DateTimeProvider = _dateTimeProvider,
                IsOutOfScheduleRun = isOutOfScheduleRun
            };
        }

        /// <summary>
        /// Stop calls this. Nulling _timer lets Start create a fresh timer and turns the timer
        /// calls in checkSchedule into no-ops.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
        }

        class GenericJob : IJob
        {
            private readonly Action _action;

            public GenericJob(Action action)
            {
                _action = action;
            }

            public void Execute()
            {
                _action();
            }
        }

        public class DefaultExecutionContext : IJobExecutionContext
        {
            private IJobExecutionLogger _logger;

            public IDateTimeProvider DateTimeProvider { get; set; }

            public IBasicSystemJobInfo JobInfo { get; set; }


            public Base.RepositoryDataTypes.IJobExecutionLogger Logger
            {
                get
                {
                    return this._logger;
                }
                set
                {
                    this._logger = value;

                    if (this._logger != null)
                    {
                        this._logger.Context = this;
                    }
                }
            }

            public bool IsOutOfScheduleRun { get; set; }
        }

        #endregion
    }


    /// <summary>
    /// Records which jobs are running in this process so a job is not started again while its
    /// previous run is still marked. Persisted jobs are also marked started and completed in
    /// PersistedSystemJobRepository.
    /// </summary>
    internal class JobStateManager
    {
        private object _lock = new object();
        private HashSet<SystemJobInfo> _runningJobs = new HashSet<SystemJobInfo>();
        private Repository.PersistedSystemJobRepository _systemJobRepo = new Repository.PersistedSystemJobRepository();

        public bool MarkStarted(SystemJobInfo job)
        {
            try
            {
                // ForceStart is cleared even when the start is refused, so a forced start is
                // attempted only once.
                job.ForceStart = false;
                lock (_lock)
                {
                    if (_runningJobs.Contains(job))
                        return false;

                    // For persisted jobs the repository has the final say. A false result leaves
                    // the job out of _runningJobs.
                    if (job.IsPersisted)
                    {
                        if (!_systemJobRepo.MarkStarted(job.Identifier))
                            return false;
                    }

                    _runningJobs.Add(job);
                    return true;
                }
            }
            catch (Exception ex)
            {
                job.LastExecuted = DateTime.Now; // Try to stop it repeatedly hitting an error and tying things up
                LogManager.WriteException(ex, "Could not mark job '" + job.Name + "' as started, setting last executed to Now to avoid problems.");
                return false;
            }
        }

        public void MarkCompleted(SystemJobInfo job)
        {
            try
            {
                job.ForceStart = false;

                lock (_lock)
                {
                    // Taken at completion, so the LastExecuted later passed to Schedule.ShouldRun
                    // is the end time of this run.
                    job.LastExecuted = DateTime.Now;
                    _runningJobs.Remove(job);

                    if (job.IsPersisted)
                        _systemJobRepo.MarkCompleted(job.Identifier, job.LastExecuted);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Could not mark job '" + job.Name + "' as completed, setting last executed to Now to avoid problems.");
            }
        }
    }
}
