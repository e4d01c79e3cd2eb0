using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.AzureServiceBus.Options;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Newtonsoft.Json;
using Unity;

namespace MivaVex.Point.AzureServiceBus
{
    /// <summary>
    /// The command bus over the queues of the provider: a command travels as JSON under its Name,
    /// and on the receiving side becomes the subscribed command type and goes to a handler that
    /// the Unity container builds.
    /// </summary>
    public class CommandBusServiceBus : ICommandBus
    {
        private readonly IAzureServiceBusProvider _provider;
        private readonly IServiceBusSubscriptionManager _subscriptionManager;
        private readonly ICommandBusOptions _options;
        private readonly IUnityContainer _container;

        public CommandBusServiceBus(IAzureServiceBusProvider provider,
                                    IServiceBusSubscriptionManager subscriptionManager,
                                    ICommandBusOptions options,
                                    IUnityContainer container)
        {
            _provider = provider;
            _subscriptionManager = subscriptionManager;
            _options = options;
            _container = container;
        }

        public Task Publish(ServiceBusCommand command, string queueName, int priority = 0)
        {
            return _provider.SendAsync(queueName, command.Name, JsonConvert.SerializeObject(command), priority);
        }

        /// <summary>
        /// On a queue that the options mark write-only nothing is received. The queue's first
        /// subscription starts its receiver, with the options' MaxConcurrentCalls (one where the
        /// options give none).
        /// </summary>
        public void Subscribe<TCommand, THandler>(string queueName)
            where TCommand : ServiceBusCommand
            where THandler : ICommandBusHandler<TCommand>
        {
            var queueParameters = _options.Queues?.FirstOrDefault(x => x.QueueName == queueName);
            if (queueParameters != null && queueParameters.IsWriteOnly)
            {
                return;
            }

            var isFirst = _subscriptionManager.AddSubscription<TCommand, THandler>(queueName,
                body => _container.Resolve<THandler>().Handle(JsonConvert.DeserializeObject<TCommand>(body)));
            if (isFirst)
            {
                var maxConcurrentCalls = queueParameters?.MaxConcurrentCalls?.Invoke() ?? 1;
                _provider.StartReceivingAsync(queueName, maxConcurrentCalls, (subject, body) => handleMessage(queueName, subject, body))
                    .GetAwaiter()
                    .GetResult();
            }
        }

        /// <summary>
        /// A command that no subscription of the queue handles goes back to the queue.
        /// </summary>
        private async Task<bool> handleMessage(string queueName, string commandName, string body)
        {
            var handle = _subscriptionManager.GetHandler(queueName, commandName);
            if (handle == null)
            {
                return false;
            }

            await handle(body).ConfigureAwait(false);
            return true;
        }
    }
}
