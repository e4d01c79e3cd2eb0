using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.SecurityManager.DataLayer;

namespace Security.Tests.PointInfrastructure
{
    internal static class PointRows
    {
        // Never opened: the mappers only create rows through the model, which loads without a server.
        internal static UnitOfWork UnitOfWork()
        {
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            return new UnitOfWork(null, new PointDbContext());
        }
    }
}
