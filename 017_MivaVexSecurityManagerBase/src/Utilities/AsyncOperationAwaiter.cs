/*
 * Polls an async condition at a fixed interval until it returns true or the time budget runs out,
 * then throws TimeoutException.
 */
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class AsyncOperationAwaiter
    {
        private const int DefaultTimeoutInSeconds = 15;
        private const int DefaultProbeIntervalInMilliseconds = 1000;
        public static async Task WaitForConditionSatisfied(
            Func<Task<bool>> isSatisfiedProbe,
            TimeSpan? timeout = null,
            TimeSpan? probeInterval = null)
        {
            var timeLeft = timeout ?? TimeSpan.FromSeconds(DefaultTimeoutInSeconds);
            var actualProbeInterval = probeInterval ?? TimeSpan.FromMilliseconds(DefaultProbeIntervalInMilliseconds);

            // Waits before each probe and subtracts only the interval, not the probe's own time: a
            // 2.5 s timeout with a 1 s interval probes three times (2.5, 1.5, 0.5 left) and then
            // throws.
            while (timeLeft.TotalSeconds > 0)
            {
                await Task.Delay(actualProbeInterval);
                if (await isSatisfiedProbe())
                {
                    return;
                }
                timeLeft = timeLeft.Subtract(actualProbeInterval);
            }

            throw new TimeoutException("The timeout for an asynchronous operation expired");
        }
    }
}
