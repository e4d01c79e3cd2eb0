/*
 * Starts a set of not-yet-started tasks with at most a given number running at once and blocks
 * until all have finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class TaskRunner
    {
        public static void StartAndWaitAllThrottled(IEnumerable<Task> tasksToRun, int maxTasksToRunInParallel, CancellationToken cancellationToken = default(CancellationToken))
        {
            StartAndWaitAllThrottled(tasksToRun, maxTasksToRunInParallel, -1, cancellationToken: cancellationToken);
        }

        public static void StartAndWaitAllThrottled(IEnumerable<Task> tasksToRun, int maxTasksToRunInParallel, int timeoutInMilliseconds, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Convert to a list of tasks so that we don't enumerate over it multiple times needlessly.
            var tasks = tasksToRun.ToList();

            using (var throttler = new SemaphoreSlim(maxTasksToRunInParallel, maxTasksToRunInParallel))
            {
                var postTaskTasks = new List<Task>();

                // Continuations are attached before any start, so each finished task, faulted or
                // not, frees its slot.
                tasks.ForEach(t => postTaskTasks.Add(t.ContinueWith(tsk => throttler.Release(), cancellationToken)));

                foreach (var task in tasks)
                {
                    // Returns false on timeout, and the task is started anyway; -1 waits without
                    // limit.
                    throttler.Wait(timeoutInMilliseconds, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    task.Start();
                }

                // Waits on the continuations, which complete normally even when their task faults,
                // so task exceptions are not rethrown here.
                Task.WaitAll(postTaskTasks.ToArray(), cancellationToken);
            }
        }
    }
}
