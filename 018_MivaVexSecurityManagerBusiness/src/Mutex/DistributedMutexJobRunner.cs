using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Mutex
{
    /// <summary>
    /// Runs a job (a task not yet started) while holding the lock named by its key, so that of
    /// all the instances of the application only one runs it at a time. With a storage account
    /// (SaaS) the lock is the lease of the key's blob; without one (options wrapping null) it is
    /// a lock file in the machine's temp folder, which keeps the processes of one machine apart.
    /// </summary>
    public class DistributedMutexJobRunner : IDistributedMutexJobRunner
    {
        private const int DefaultMaximumWaitTimeInS = 600;
        private static readonly TimeSpan _retryInterval = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan _leaseTime = TimeSpan.FromSeconds(60);

        private readonly DistributedMutexOptions _options;

        public DistributedMutexJobRunner(IOptions<DistributedMutexOptions> options)
        {
            _options = options?.Value;
        }

        public async Task RunMutexJob(string key, Task job, int? maximumWaitTimeInS = default)
        {
            var deadline = DateTime.UtcNow.AddSeconds(maximumWaitTimeInS ?? DefaultMaximumWaitTimeInS);

            while (true)
            {
                using (var mutex = await tryAcquire(key))
                {
                    if (mutex != null)
                    {
                        await runJob(job);
                        return;
                    }
                }

                if (DateTime.UtcNow >= deadline)
                {
                    throw new TimeoutException($"The lock '{key}' was not acquired within {maximumWaitTimeInS ?? DefaultMaximumWaitTimeInS} s.");
                }

                await Task.Delay(_retryInterval);
            }
        }

        /// <summary>
        /// Runs the job only if the lock is free now; otherwise the job is not run.
        /// </summary>
        public async Task TryRunMutexJobOnce(string key, Task job)
        {
            using (var mutex = await tryAcquire(key))
            {
                if (mutex != null)
                {
                    await runJob(job);
                }
            }
        }

        private static async Task runJob(Task job)
        {
            if (job.Status == TaskStatus.Created)
            {
                job.Start();
            }

            await job;
        }

        /// <summary>
        /// Null when another holder has the lock.
        /// </summary>
        private async Task<IDisposable> tryAcquire(string key)
        {
            if (string.IsNullOrEmpty(_options?.ConnectionString))
            {
                return tryAcquireLockFile(key);
            }

            return await tryAcquireBlobLease(key);
        }

        private static IDisposable tryAcquireLockFile(string key)
        {
            var path = Path.Combine(Path.GetTempPath(), "MivaVex.SecurityManager.mutex." + key + ".lock");

            try
            {
                return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
            }
            catch (IOException)
            {
                return null;
            }
        }

        private async Task<IDisposable> tryAcquireBlobLease(string key)
        {
            var container = CloudStorageAccount.Parse(_options.ConnectionString).CreateCloudBlobClient().GetContainerReference(_options.ContainerName);
            await container.CreateIfNotExistsAsync();

            var blob = container.GetBlockBlobReference(key);
            if (!await blob.ExistsAsync())
            {
                try
                {
                    await blob.UploadTextAsync(string.Empty);
                }
                catch (StorageException)
                {
                    // Another holder created or leased it meanwhile; the lease below decides.
                }
            }

            try
            {
                var leaseId = await blob.AcquireLeaseAsync(_leaseTime, null);
                return new BlobLease(blob, leaseId, _leaseTime);
            }
            catch (StorageException e) when (e.RequestInformation?.HttpStatusCode == 409)
            {
                return null;
            }
        }

        /// <summary>
        /// Renews the lease at half its time while the job runs, and releases it at the end.
        /// </summary>
        private class BlobLease : IDisposable
        {
            private readonly CloudBlockBlob _blob;
            private readonly AccessCondition _accessCondition;
            private readonly Timer _renewTimer;

            public BlobLease(CloudBlockBlob blob, string leaseId, TimeSpan leaseTime)
            {
                _blob = blob;
                _accessCondition = AccessCondition.GenerateLeaseCondition(leaseId);
                var renewInterval = TimeSpan.FromTicks(leaseTime.Ticks / 2);
                _renewTimer = new Timer(_ => renew(), null, renewInterval, renewInterval);
            }

            private void renew()
            {
                try
                {
                    _blob.RenewLeaseAsync(_accessCondition).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e);
                }
            }

            public void Dispose()
            {
                _renewTimer.Dispose();
                try
                {
                    _blob.ReleaseLeaseAsync(_accessCondition).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e);
                }
            }
        }
    }
}
