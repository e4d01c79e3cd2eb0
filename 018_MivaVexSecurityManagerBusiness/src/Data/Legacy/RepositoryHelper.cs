/*
 * Creates units of work and tenant repositories. The parameterless GetTenantRepository gives the
 * repository a fresh EFUnitOfWork of its own. The overload shares the unit of work passed in, so
 * one SaveChanges covers several repositories.
 */
namespace MivaVex.SecurityManager.Business.Data.Legacy
{
    public static class RepositoryHelper
    {
        public static IUnitOfWork GetUnitOfWork()
        {
            return new EFUnitOfWork();
        }

        public static TenantRepository GetTenantRepository()
        {
            return new TenantRepository { UnitOfWork = RepositoryHelper.GetUnitOfWork() };
        }

        public static TenantRepository GetTenantRepository(IUnitOfWork unitOfWork)
        {
            return new TenantRepository { UnitOfWork = unitOfWork };
        }
    }
}
