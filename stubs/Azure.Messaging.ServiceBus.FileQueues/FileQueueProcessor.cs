// Stand-in for Azure Service Bus (a server these machines lack): receives the messages of one
// queue folder, at most MaxConcurrentCalls at a time. A message is taken by renaming its file,
// so of several processes reading one queue only one gets it. The README names it.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Azure.Messaging.ServiceBus.FileQueues
{
    public class FileQueueProcessor
    {
        /// <summary>
        /// A message given back this many times goes to the queue's dead-letter folder, as Service
        /// Bus does by default.
        /// </summary>
        public const int MaxDeliveryCount = 10;

        private const string LockExtension = ".lock";
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(200);

        private readonly string _queueFolder;
        private readonly SemaphoreSlim _calls;
        private CancellationTokenSource _stop;
        private Task _loop;

        internal FileQueueProcessor(string queueFolder, int maxConcurrentCalls)
        {
            _queueFolder = queueFolder;
            MaxConcurrentCalls = Math.Max(1, maxConcurrentCalls);
            _calls = new SemaphoreSlim(MaxConcurrentCalls);
        }

        public int MaxConcurrentCalls { get; }

        /// <summary>
        /// Handles one message: true completes (removes) it, false or an exception gives it back
        /// to the queue.
        /// </summary>
        public Func<FileQueueMessage, Task<bool>> ProcessMessageAsync { get; set; }

        /// <summary>
        /// Told of each exception that handling a message or reading the queue raised.
        /// </summary>
        public Action<Exception> ProcessErrorAsync { get; set; }

        public Task StartProcessingAsync()
        {
            if (ProcessMessageAsync == null)
            {
                throw new InvalidOperationException("ProcessMessageAsync must be set before processing starts.");
            }

            _stop = new CancellationTokenSource();
            _loop = Task.Run(() => receiveLoop(_stop.Token));
            return Task.CompletedTask;
        }

        public async Task StopProcessingAsync()
        {
            if (_stop == null)
            {
                return;
            }

            _stop.Cancel();
            await _loop.ConfigureAwait(false);
            for (var i = 0; i < MaxConcurrentCalls; i++)
            {
                await _calls.WaitAsync().ConfigureAwait(false);
            }
            _calls.Release(MaxConcurrentCalls);
        }

        private async Task receiveLoop(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                var taken = false;
                try
                {
                    var now = DateTime.UtcNow;
                    foreach (var file in Directory.GetFiles(_queueFolder, "*" + FileQueueSender.MessageExtension)
                                                  .OrderBy(Path.GetFileName, StringComparer.Ordinal)
                                                  .Where(x => FileQueueSender.GetVisibleFromUtc(Path.GetFileName(x)) <= now))
                    {
                        await _calls.WaitAsync(stop).ConfigureAwait(false);
                        var lockPath = tryTake(file);
                        if (lockPath == null)
                        {
                            _calls.Release();
                            continue;
                        }

                        taken = true;
                        var _ = Task.Run(() => handle(lockPath));
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    ProcessErrorAsync?.Invoke(ex);
                }

                if (!taken)
                {
                    try
                    {
                        await Task.Delay(PollInterval, stop).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        private static string tryTake(string file)
        {
            var lockPath = file + LockExtension;
            try
            {
                File.Move(file, lockPath);
                return lockPath;
            }
            catch (IOException)
            {
                // Another receiver took it first.
                return null;
            }
        }

        private async Task handle(string lockPath)
        {
            FileQueueMessage message = null;
            try
            {
                message = JsonConvert.DeserializeObject<FileQueueMessage>(File.ReadAllText(lockPath));
                message.DeliveryCount++;
                var completed = false;
                try
                {
                    completed = await ProcessMessageAsync(message).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    ProcessErrorAsync?.Invoke(ex);
                }

                if (!completed)
                {
                    giveBack(message);
                }

                File.Delete(lockPath);
            }
            catch (Exception ex)
            {
                ProcessErrorAsync?.Invoke(ex);
            }
            finally
            {
                _calls.Release();
            }
        }

        private void giveBack(FileQueueMessage message)
        {
            if (message.DeliveryCount >= MaxDeliveryCount)
            {
                var deadLetterFolder = Path.Combine(_queueFolder, "deadletter");
                Directory.CreateDirectory(deadLetterFolder);
                FileQueueSender.Write(deadLetterFolder, message, message.EnqueuedTimeUtc);
                return;
            }

            // It comes back after a pause that grows with each delivery, so that a message no
            // handler takes yet is not used up at once.
            FileQueueSender.Write(_queueFolder, message, DateTime.UtcNow.AddSeconds(message.DeliveryCount));
        }
    }
}
