/*
 * Checks JobManager scheduling against a clock that never moves. A job whose schedule began an
 * hour earlier runs. One starting an hour later stays idle until it is marked ForceStart. Jobs
 * registered after Stop and a new Start still run, and only simple single-server jobs are
 * accepted. Each job sets a ManualResetEventSlim, and the tests wait on it with a timeout.
 */
using System;
using System.Threading;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.SystemJobs;
using MivaVex.Standard.Scheduling;
using Xunit;

namespace Security.Tests.Business
{
    public class JobManagerTests
    {
        /// <summary>
        /// Time stands still at noon, so whether a schedule is due depends only on its start
        /// relative to this value; UtcNow and Today come from the same Now.
        /// </summary>
        private class Clock : IDateTimeProvider
        {
            public DateTime Now { get; set; } = new DateTime(2026, 1, 1, 12, 0, 0);
            public DateTime UtcNow => Now;
            public DateTime Today => Now.Date;
        }

        /// <summary>
        /// Upper bound for a job that should run; a passing wait returns as soon as the event is
        /// set.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void A_registered_job_whose_schedule_is_due_runs()
        {
            var clock = new Clock();
            var ran = new ManualResetEventSlim();
            using (var manager = new JobManager(null, clock))
            {
                // The schedule began an hour before the clock, so it is already due, and no Start
                // call is made, so registering alone gets it running.
                manager.EnsureJobExecuting("due", new MinutelySchedule(clock.Now.AddHours(-1), 5), () => ran.Set());

                Assert.True(ran.Wait(Wait));
            }
        }

        [Fact]
        public void A_job_not_yet_due_waits_unless_forced_to_start()
        {
            var clock = new Clock();
            var ran = new ManualResetEventSlim();
            using (var manager = new JobManager(null, clock))
            {
                var job = new SystemJobInfo
                {
                    Name = "later",
                    Schedule = new MinutelySchedule(clock.Now.AddHours(1), 5),
                    JobFactory = () => new ActionJob(() => ran.Set())
                };
                manager.EnsureJobExecuting(job);
                // The short wait shows only that the job did not run within that time.
                Assert.False(ran.Wait(TimeSpan.FromMilliseconds(300)));

                // Registering the same job again with ForceStart set makes it run even though its
                // start is still an hour ahead.
                job.ForceStart = true;
                manager.EnsureJobExecuting(job);
                Assert.True(ran.Wait(Wait));
            }
        }

        [Fact]
        public void A_job_added_after_a_stop_and_a_new_start_runs()
        {
            var clock = new Clock();
            var ran = new ManualResetEventSlim();
            using (var manager = new JobManager(null, clock))
            {
                // Start, Stop and Start again before any job is registered.
                manager.Start();
                manager.Stop();
                manager.Start();

                manager.EnsureJobExecuting("due", new MinutelySchedule(clock.Now.AddHours(-1), 5), () => ran.Set());

                Assert.True(ran.Wait(Wait));
            }
        }

        [Fact]
        public void Only_simple_single_server_jobs_are_registered()
        {
            using (var manager = new JobManager(null, new Clock()))
            {
                // The refusal comes from the registration call itself.
                Assert.Throws<NotSupportedException>(() => manager.EnsureJobExecuting(new SystemJobInfo
                {
                    Name = "farm",
                    IsSimpleSingleServerJob = false,
                    Schedule = new MinutelySchedule(DateTime.MinValue, 5)
                }));
            }
        }

        private class ActionJob : IJob
        {
            private readonly Action _action;

            public ActionJob(Action action)
            {
                _action = action;
            }

            public void Execute()
            {
                _action();
            }
        }
    }
}
