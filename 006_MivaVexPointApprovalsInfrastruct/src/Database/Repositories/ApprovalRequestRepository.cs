/*
 * Stores and loads approval requests by pairing the domain ApprovalRequest with its
 * SecurityManager data-layer counterpart on top of RepositoryBase, with ids drawn through the base
 * class from an Approvals sequence and mapping done by ApprovalRequestMapper.
 */
using System.Data.Entity;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;

namespace MivaVex.Point.Approvals.Infrastructure.Database.Repositories
{
    internal class ApprovalRequestRepository : RepositoryBase<ApprovalRequest, MivaVex.SecurityManager.DataLayer.ApprovalRequest>,
        IApprovalRequestRepository
    {
        protected override string identitySequenceName => "[Approvals].[ApprovalRequestsSequence]";
        protected override int identityBucketSize => 10;

        public ApprovalRequestRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        public ApprovalRequestRepository(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache)
            : base(unitOfWork, entityIdentityGeneratorCache)
        {
        }

        public Task<ApprovalRequest> GetById(ApprovalRequestId id)
        {
            // Matches the stored Id against id.Value and names the stage and response collections
            // to load along with the request.
            return getById(id, x => x.Id == id.Value, new[] { "ApprovalRequestProcessStages", "ApprovalRequestResponses" });
        }

        protected override EfDomainEntityMapper<ApprovalRequest, MivaVex.SecurityManager.DataLayer.ApprovalRequest> initMapper()
        {
            return new ApprovalRequestMapper(_unitOfWork);
        }

        public ApprovalRequestId NextId()
        {
            // Wraps the raw number from the base generator in the typed id.
            return ApprovalRequestId.Of(generateNextId());
        }

        /// <summary>
        /// These explicit interface members forward to the base Add and Update, so callers holding
        /// only the interface reach the base implementations.
        /// </summary>
        void IApprovalRequestRepository.Add(ApprovalRequest request)
        {
            base.Add(request);
        }

        void IApprovalRequestRepository.Update(ApprovalRequest request)
        {
            base.Update(request);
        }
    }
}
