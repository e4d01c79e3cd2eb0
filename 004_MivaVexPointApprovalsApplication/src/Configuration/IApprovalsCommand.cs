using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Approvals.Application.Configuration
{
    /// <summary>
    /// A command of the approvals module without a result; IApprovalsModule executes it.
    /// </summary>
    public interface IApprovalsCommand : ICommand
    {
    }
}
