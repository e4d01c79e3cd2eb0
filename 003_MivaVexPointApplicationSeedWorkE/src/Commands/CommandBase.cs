namespace MivaVex.Point.Application.SeedWork.Commands
{
    /// <summary>
    /// Base for commands without a result. A command may allow a number of reruns after a
    /// concurrency conflict; the default is none.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public int ConcurrencyErrorsSupportedRetries { get; protected set; }
    }
}
