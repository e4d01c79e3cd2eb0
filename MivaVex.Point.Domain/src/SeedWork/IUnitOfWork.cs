using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Saves all changes tracked in one business transaction; returns the number of rows written.
    /// </summary>
    public interface IUnitOfWork
    {
        Task<int> Commit(CancellationToken cancellationToken = default);
    }
}
