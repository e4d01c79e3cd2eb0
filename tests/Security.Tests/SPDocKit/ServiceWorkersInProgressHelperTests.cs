/*
 * Checks that the shared service-worker helper keeps holding its sync object while at least one
 * worker thread is registered. Its private fields are read by reflection to see whether the
 * holding thread is alive and holds the mutex. Both tests are in the SPDocKit collection, so xUnit
 * does not run them in parallel with other tests of that collection.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using MivaVex.SPDocKit.Service;
using Xunit;

namespace Security.Tests.SPDocKit
{
    [Collection("SPDocKit")]
    public class ServiceWorkersInProgressHelperTests
    {
        /// <summary>
        /// There is one shared helper instance, so registrations left by one test remain visible to
        /// the next.
        /// </summary>
        private static readonly ServiceWorkersInProgressHelper _helper = ServiceWorkersInProgressHelper.Instance;

        private static object field(string name)
        {
            return typeof(ServiceWorkersInProgressHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_helper);
        }

        /// <summary>
        /// Whether the helper holds the ServiceWorkingSync, waiting a little for its holding thread
        /// to take it.
        /// </summary>
        private static bool held()
        {
            var thread = (Thread)field("_mutexThread");
            var watch = Stopwatch.StartNew();
            // Polls every 10 ms, for up to five seconds, while the holding thread is alive but has
            // not taken the mutex yet; a missing or ended thread returns false at once.
            while (thread != null && thread.IsAlive && field("_serviceWorkingMutex") == null && watch.Elapsed < TimeSpan.FromSeconds(5))
            {
                Thread.Sleep(10);
            }
            return thread != null && thread.IsAlive && field("_serviceWorkingMutex") != null;
        }

        [Fact]
        public void SyncIsHeldWhileAnyWorkerIsRegistered()
        {
            var removeSecond = new ManualResetEvent(false);
            var secondRegistered = new ManualResetEvent(false);
            var second = new Thread(() =>
            {
                _helper.RegisterCurrentWorkerThread();
                secondRegistered.Set();
                removeSecond.WaitOne();
                _helper.RemoveCurrentWorkerThread();
            });

            _helper.RegisterCurrentWorkerThread();
            Assert.True(held());

            second.Start();
            // Waiting here makes sure the second worker is registered before the first is removed,
            // so the sync is expected to stay held.
            secondRegistered.WaitOne();
            _helper.RemoveCurrentWorkerThread();
            Assert.True(held());

            removeSecond.Set();
            second.Join();
            Assert.False(held());
        }

        [Fact]
        public void WorkerThatEndsWithoutRemovingItself_IsDroppedOnRefresh()
        {
            var worker = new Thread(() => _helper.RegisterCurrentWorkerThread());
            worker.Start();
            worker.Join();
            Assert.True(held());

            // The worker thread has already ended, so the refresh is expected to drop its
            // registration and release the sync.
            _helper.RefreshWorkerThreadState();

            Assert.False(held());
        }
    }
}
