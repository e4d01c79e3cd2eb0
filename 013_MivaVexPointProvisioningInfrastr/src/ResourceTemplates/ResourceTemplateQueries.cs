/*
 * Runs read-side queries over resource templates directly against the Entity Framework context,
 * without building domain entities. Both queries filter by tenant id. The list query projects each
 * row into a summary DTO, and the count query runs asynchronously.
 */
namespace MivaVex.Point.Provisioning.Infrastructure.ResourceTemplates
{
    using Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;
    using Application.ResourceTemplate;
    using Application.ResourceTemplate.GetAllResourceTemplates;
    using Application.ResourceTemplate.GetResourceTemplateDetails;
    using Application.ResourceTemplate.GetResourceTemplateDetails.PreparedObjects;
    using Domain.ResourceProvisionRequests;
    using Domain.ResourceTemplates;
    using Domain.ResourceTemplates.TemplateProperties;
    using System.Data.Entity;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Point.Infrastructure.Shared.Database;
    using SecurityManager.Base.RepositoryDataTypes.Principal;
    using SecurityManager.DataLayer;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    internal class ResourceTemplateQueries : IResourceTemplateQueries
    {
        private readonly PointDbContext _dbContext;

        public ResourceTemplateQueries(PointDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public List<ResourceTemplateDto> GetAllBaseInfo(int tenantId)
        {
            // The projection is translated into one database query, and the creator's name and
            // principal id come through the Principal navigation. AppliedToCount counts only
            // requests in the Completed state: a template with three requests, two of them
            // Completed, reports 2. The query runs synchronously through ToList.
            return _dbContext.ResourceTemplates.Where(x => x.TenantId == tenantId).Select(x => new ResourceTemplateDto
            {
                Name = x.Name,
                Description = x.Description,
                Id = x.Id,
                ResourceProvisionType = (ResourceProvisionTypeEnum)x.ResourceType,
                CreatedBy = x.Principal.DisplayName,
                CreatedByPrincipalId = x.Principal.PrincipalID,
                CreatedOn = x.CreatedOn,
                AppliedToCount = x.ProvisioningRequests.Count(y => y.State == (int)ResourceProvisionStateEnum.Completed)
            }).ToList();
        }

        public Task<int> GetResourceTemplatesCount(int tenantId)
        {
            // Counts in the database without loading any rows.
            return _dbContext.ResourceTemplates.CountAsync(x => x.TenantId == tenantId);
        }
    }
}
