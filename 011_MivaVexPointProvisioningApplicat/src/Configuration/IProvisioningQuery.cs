using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Provisioning.Application.Configuration
{
    /// <summary>
    /// A query of the provisioning module; IProvisioningModule executes it.
    /// </summary>
    public interface IProvisioningQuery<out TResult> : IQuery<TResult>
    {
    }
}
