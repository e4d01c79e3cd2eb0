using System.Threading.Tasks;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Handles one kind of command that the command bus delivers from a queue.
    /// </summary>
    public interface ICommandBusHandler<in TCommand> where TCommand : ServiceBusCommand
    {
        Task Handle(TCommand command);

        int GetMessagePriority();
    }
}
