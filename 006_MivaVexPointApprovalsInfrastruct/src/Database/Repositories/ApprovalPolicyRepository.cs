/*
 * Stores and loads ApprovalPolicy aggregates through RepositoryBase, with ApprovalPolicyMapper
 * doing the conversion. Policy ids and stage definition ids come from two separate database
 * sequences, each read through a cached generator with a bucket size of 10. GetById and RemoveById
 * eagerly include stage definitions and their requirements, so the mapper sees the full graph. If
 * a policy is still referenced when it is removed, the foreign key violation comes back as an
 * ApprovalDomainException.
 */
using System.Data.Entity;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.Exceptions;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using EfApprovalStageDefinitionDto = MivaVex.SecurityManager.DataLayer.ApprovalStageDefinition;

namespace MivaVex.Point.Approvals.Infrastructure.Database.Repositories
{
    internal class ApprovalPolicyRepository : RepositoryBase<ApprovalPolicy, SecurityManager.DataLayer.ApprovalPolicy>
        , IApprovalPolicyRepository
    {
        private readonly IEntityIdentityGenerator _stageDefinitionIdentityGenerator;

        public ApprovalPolicyRepository(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache) : base(unitOfWork, entityIdentityGeneratorCache)
        {
            // Stage ids use their own sequence, read through the shared generator cache, so they
            // are handed out independently of policy ids.
            _stageDefinitionIdentityGenerator =
                entityIdentityGeneratorCache.GetGenerator("[Approvals].[ApprovalStageDefinitionsSequence]", 10);
        }

        protected override string identitySequenceName => "[Approvals].[ApprovalPoliciesSequence]";

        protected override int identityBucketSize => 10;

        protected override EfDomainEntityMapper<ApprovalPolicy, SecurityManager.DataLayer.ApprovalPolicy> initMapper()
        {
            return new ApprovalPolicyMapper(_unitOfWork);
        }
        
        public ApprovalPolicyId NextId()
        {
            return ApprovalPolicyId.Of(generateNextId());
        }

        public ApprovalStageDefinitionId NextStageId()
        {
            return ApprovalStageDefinitionId.Of(_stageDefinitionIdentityGenerator.GetIdentity(_unitOfWork.DbContext));
        }

        public Task<ApprovalPolicy> GetById(ApprovalPolicyId id)
        {
            // The include path is built with nameof as
            // "ApprovalStageDefinitions.ApprovalStageRequirements", which loads both levels that
            // MapToDomainEntity reads.
            return getById(id, x => x.Id == id.Value, $"{nameof(SecurityManager.DataLayer.ApprovalPolicy.ApprovalStageDefinitions)}.{nameof(EfApprovalStageDefinitionDto.ApprovalStageRequirements)}");
        }

        public async Task RemoveById(ApprovalPolicyId id)
        {
            try {
                await remove(x => x.Id == id.Value, $"{nameof(SecurityManager.DataLayer.ApprovalPolicy.ApprovalStageDefinitions)}.{nameof(EfApprovalStageDefinitionDto.ApprovalStageRequirements)}");
            }
            catch (ForeignKeyViolationException ex)
            {
                // The database constraint error is turned into a domain message about a policy
                // that is still assigned, and the original exception is kept as the inner
                // exception.
                throw new ApprovalDomainException("Approval process is assigned and cannot be removed.", ex);
            }
        }

        public async Task<ApprovalPolicy> GetAutoApproveApprovalPolicy(TenantId tenantId)
        {
            // Unlike GetById, this query gives no include path, and it takes the first
            // auto-approve row for the tenant.
            var approvalPolicy = await _unitOfWork.DbContext.ApprovalPolicies.FirstOrDefaultAsync(x =>
                x.TenantId == tenantId.Value && x.IsAutoApprove);
            if (approvalPolicy == null)
            {
                // Callers get null when the tenant has no auto-approve policy.
                return null;
            }

            return mapper.MapToDomainEntity(approvalPolicy);
        }

        /// <summary>
        /// These explicit interface members only forward to the base Add and Update.
        /// </summary>
        void IApprovalPolicyRepository.Add(ApprovalPolicy policy)
        {
            Add(policy);
        }

        void IApprovalPolicyRepository.Update(ApprovalPolicy policy)
        {
            Update(policy);
        }
    }
}
