namespace MivaVex.Point.Application.SeedWork.Commands
{
    /// <summary>
    /// Base for commands that return a TResult.
    /// </summary>
    public abstract class CommandBase<TResult> : ICommand<TResult>
    {
    }
}
