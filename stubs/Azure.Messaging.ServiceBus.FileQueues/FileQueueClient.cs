// Stand-in for Azure Service Bus (a server these machines lack): the client of the queues held as
// folders of message files under one root folder. The README names it.
using System.IO;

namespace Azure.Messaging.ServiceBus.FileQueues
{
    public class FileQueueClient
    {
        private readonly string _rootFolder;

        public FileQueueClient(string rootFolder)
        {
            _rootFolder = rootFolder;
        }

        public FileQueueSender CreateSender(string queueName)
        {
            return new FileQueueSender(getQueueFolder(queueName));
        }

        public FileQueueProcessor CreateProcessor(string queueName, int maxConcurrentCalls)
        {
            return new FileQueueProcessor(getQueueFolder(queueName), maxConcurrentCalls);
        }

        private string getQueueFolder(string queueName)
        {
            var folder = Path.Combine(_rootFolder, queueName);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
