/*
 * Loads and stores ResourceProvisionRequest domain objects as ProvisioningRequest rows by giving a
 * shared repository base class a mapper, an identity sequence name and a bucket size. Its public
 * methods pass straight to the base for lookup by typed id, update, add and new id generation.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Point.Infrastructure.Shared.Database;
namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests
{
    public class ResourceProvisionRequestRepository : RepositoryBase<ResourceProvisionRequest, ProvisioningRequest>, IResourceProvisionRequestRepository
    {
        protected override string identitySequenceName { get => "[Provisioning].[ProvisioningRequestsSequence]"; }
        protected override int identityBucketSize { get => 10; }
        protected override EfDomainEntityMapper<ResourceProvisionRequest, ProvisioningRequest> initMapper()
        {
            // The mapper gets the same unit of work that the constructor passed to the base.
            return new ResourceProvisionRequestMapper(_unitOfWork);
        }

        public ResourceProvisionRequestRepository(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache) : base(unitOfWork, entityIdentityGeneratorCache)
        {
        }

        public async Task<ResourceProvisionRequest> GetProvisionRequestById(ResourceProvisionRequestId id)
        {
            // The predicate matches a row's ID column against the raw value inside the typed id.
            return await getById(id, x => x.ID == id.Value, null);
        }

        public void UpdateProvisionRequest(ResourceProvisionRequest entity)
        {
            Update(entity);
        }

        public void AddProvisionRequest(ResourceProvisionRequest entity)
        {
            Add(entity);
        }

        public ResourceProvisionRequestId GenerateNewProvisionRequestId()
        {
            // Wraps the base class's next generated number in the typed id.
            return ResourceProvisionRequestId.Of(generateNextId());
        }
    }
}
