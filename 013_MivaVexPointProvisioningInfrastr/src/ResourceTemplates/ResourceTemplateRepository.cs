/*
 * Stores and loads ResourceTemplate domain entities through the shared RepositoryBase, which maps
 * them to data-layer ResourceTemplate rows. The mapping is done by a ResourceTemplateMapper built
 * with the injected property bag factory. New ids come from the named database sequence, with a
 * bucket size of 10 passed to the base identity generator. NextId wraps that number in a
 * ResourceTemplateId.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceTemplates
{
    public class ResourceTemplateRepository : RepositoryBase<ResourceTemplate, MivaVex.SecurityManager.DataLayer.ResourceTemplate>, IResourceTemplateRepository
    {
        private readonly IPropertyBagFactory _propertyBagFactory;

        public ResourceTemplateRepository(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache, IPropertyBagFactory _propertyBagFactory) : base(unitOfWork, entityIdentityGeneratorCache)
        {
            this._propertyBagFactory = _propertyBagFactory;
        }


        public Task<ResourceTemplate> GetById(ResourceTemplateId id)
        {
            return getById(id, x => x.Id == id.Value);
        }

        public async Task RemoveById(ResourceTemplateId id)
        {
            // Passes the "ProvisioningRequests" name to the base remove together with the id
            // filter.
            await remove(x => x.Id == id.Value, "ProvisioningRequests");
        }

        protected override string identitySequenceName => "[Provisioning].[ResourceTemplateSequence]";
        protected override int identityBucketSize => 10;

        /// <summary>
        /// The mapper receives the property bag factory that was injected into this repository.
        /// </summary>
        protected override EfDomainEntityMapper<ResourceTemplate, SecurityManager.DataLayer.ResourceTemplate> initMapper()
        {
            return new ResourceTemplateMapper(_unitOfWork, _propertyBagFactory);
        }

        public ResourceTemplateId NextId()
        {
            return ResourceTemplateId.Of(generateNextId());
        }

        /// <summary>
        /// The explicit interface implementations forward directly to the base Add and Update.
        /// </summary>
        void IResourceTemplateRepository.Add(ResourceTemplate policy)
        {
            base.Add(policy);
        }

        void IResourceTemplateRepository.Update(ResourceTemplate resourceTemplate)
        {
            base.Update(resourceTemplate);
        }
    }
}
