// Stand-in for Azure Service Bus (a server these machines lack): puts a message into a queue
// folder as one file. The README names it.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Azure.Messaging.ServiceBus.FileQueues
{
    public class FileQueueSender
    {
        internal const string MessageExtension = ".msg";
        internal const int MaxPriority = 999;

        internal static DateTime GetVisibleFromUtc(string fileName)
        {
            var parts = fileName.Split('-');
            return new DateTime(long.Parse(parts[1]), DateTimeKind.Utc);
        }

        private readonly string _queueFolder;

        internal FileQueueSender(string queueFolder)
        {
            _queueFolder = queueFolder;
        }

        public Task SendMessageAsync(FileQueueMessage message)
        {
            if (message.EnqueuedTimeUtc == default(DateTime))
            {
                message.EnqueuedTimeUtc = DateTime.UtcNow;
            }

            Write(_queueFolder, message, message.EnqueuedTimeUtc);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The file is written under a temporary name and then renamed, so a receiver never reads
        /// half a message. File names sort in delivery order: higher priority first, then older
        /// first. The receiver leaves a message alone until its visibleFromUtc has come.
        /// </summary>
        internal static void Write(string queueFolder, FileQueueMessage message, DateTime visibleFromUtc)
        {
            var priority = Math.Max(0, Math.Min(MaxPriority, message.Priority));
            var fileName = $"{MaxPriority - priority:D3}-{visibleFromUtc.Ticks:D19}-{message.MessageId}";
            var tempPath = Path.Combine(queueFolder, fileName + ".tmp");
            File.WriteAllText(tempPath, JsonConvert.SerializeObject(message));
            File.Move(tempPath, Path.Combine(queueFolder, fileName + MessageExtension));
        }
    }
}
