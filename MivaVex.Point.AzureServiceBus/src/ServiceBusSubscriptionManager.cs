/*
 * Keeps a table from queue name to command name to the delegate that handles that command's JSON.
 * AddSubscription fills the table and GetHandler reads it, both under one lock. The command name
 * is worked out by GetCommandName from an instance of the command type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.AzureServiceBus
{
    public class ServiceBusSubscriptionManager : IServiceBusSubscriptionManager
    {
        private readonly Dictionary<string, Dictionary<string, Func<string, Task>>> _queues =
            new Dictionary<string, Dictionary<string, Func<string, Task>>>();

        public bool AddSubscription<TCommand, THandler>(string queueName, Func<string, Task> handle)
            where TCommand : ServiceBusCommand
            where THandler : ICommandBusHandler<TCommand>
        {
            var commandName = GetCommandName(typeof(TCommand));
            lock (_queues)
            {
                // Only the queue's first subscription finds no entry, so the caller learns when
                // the queue is used for the first time.
                var isFirst = !_queues.TryGetValue(queueName, out var handlers);
                if (isFirst)
                {
                    handlers = new Dictionary<string, Func<string, Task>>();
                    _queues.Add(queueName, handlers);
                }

                // A later subscription for the same command name on the same queue replaces the
                // earlier delegate.
                handlers[commandName] = handle;
                return isFirst;
            }
        }

        public Func<string, Task> GetHandler(string queueName, string commandName)
        {
            lock (_queues)
            {
                // A null commandName is checked first because Dictionary.TryGetValue throws on a
                // null key. An unknown queue or name also gives null.
                if (commandName != null && _queues.TryGetValue(queueName, out var handlers) && handlers.TryGetValue(commandName, out var handle))
                {
                    return handle;
                }

                return null;
            }
        }

        /// <summary>
        /// The Name a command of the type travels under. A command's Name does not depend on its
        /// values, so an instance made without them (through a parameterless constructor where
        /// there is one) tells it.
        /// </summary>
        public static string GetCommandName(Type commandType)
        {
            // Only a public parameterless constructor passes this check. Otherwise the object is
            // made with no constructor run and every field at its default, and Name is read from
            // that state.
            var command = commandType.GetConstructor(Type.EmptyTypes) != null
                ? (ServiceBusCommand)Activator.CreateInstance(commandType, true)
                : (ServiceBusCommand)FormatterServices.GetUninitializedObject(commandType);
            // A command whose Name is null travels under the type's short name, without namespace.
            return command.Name ?? commandType.Name;
        }
    }
}
