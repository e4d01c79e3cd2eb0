using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Approvals.Application.Configuration
{
    /// <summary>
    /// A command of the approvals module that returns a TResult; IApprovalsModule executes it.
    /// </summary>
    public interface IApprovalsCommand<out TResult> : ICommand<TResult>
    {
    }
}
