/*
 * Serves audit data over the "audit" route prefix: the state of audit actions, the details of one
 * audit row, and extra info for a selected row. For row details, the tenant's GUID is resolved
 * from its database id and the row is loaded by a numeric or GUID id. hasAccessAsync then tries
 * global read, site, group, team and Exchange permissions in that order, and the first one that
 * grants access wins. If no permission applies, or the row cannot be loaded, the caller gets 401.
 * Each async method first awaits a SynchronizationContextRemover before doing any other work.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [LicenseStatus]
    [RoutePrefix("audit")]
    public class AuditAppController : ApiController
    {
        private readonly IAuditService _auditService;
        private readonly IAuditSecurityService _auditSecurityService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ITenantService _tenantService;

        public AuditAppController(IAuditService auditService, IAuditSecurityService auditSecurityService,
            IUnifiedGroupsRepository unifiedGroupsRepository, IPointSecurityContextFactory pointSecurityContextFactory, ITenantService tenantService)
        {
            _auditService = auditService;
            _auditSecurityService = auditSecurityService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _tenantService = tenantService;
        }

        [HttpGet]
        [Route("audit-events-state/{onlyCollectedActions}/{actionType?}")]
        public async Task<IHttpActionResult> GetAuditEventsState(bool onlyCollectedActions, int? actionType = null)
        {
            await new SynchronizationContextRemover();

            var eventsState =
                new Business.Filters.FilterImplementations.AuditActionsFilter().LoadAuditActions(onlyCollectedActions,
                    (Business.Audit.Enum.ManagementConfigurationOperationTypeEnum?)actionType);

            return Ok(eventsState);
        }

        [HttpPost]
        [Route("row-information/{rowId}")]
        public async Task<IHttpActionResult> GetRowInformationAsync(string rowId, AuditDetailDto auditDto)
        {
            await new SynchronizationContextRemover();
            // The row is looked up and checked in the tenant whose permissions are checked below.
            var tenantGuid = (await _tenantService.GetTenantByDatabaseId(auditDto.TenantId))?.TenantId;

            // A rowId of "42" takes this branch, a GUID string takes the else branch, and any
            // other text falls straight through to 401.
            if (int.TryParse(rowId, out var rowIdInt))
            {
                var rowInformation = _auditService
                    .GetRowDetailsByIntId<AuditData>(rowIdInt, CancellationToken.None)
                    .ToList();
                // A numeric row only counts if one of its properties, OrganizationId, parses to
                // the resolved tenant GUID. A null tenantGuid never matches, and the permission
                // check runs only after this match succeeds.
                if (rowInformation.Any(r => r.PropertyName == "OrganizationId" && Guid.TryParse(r.Value?.ToString(), out var organizationId) && organizationId == tenantGuid)
                    && await hasAccessAsync(auditDto.TenantId, rowInformation))
                {
                    return Ok(rowInformation);
                }
            }
            else if (tenantGuid.HasValue && Guid.TryParse(rowId, out var rowIdGuid))
            {
                // GUID ids need a resolved tenant. CreationTime from the request body is passed
                // along with the tenant and row ids.
                var rowInformation = _auditService.GetRowDetailsByGuidId(tenantGuid.Value, rowIdGuid, auditDto.CreationTime, CancellationToken.None).ToList();

                if (await hasAccessAsync(auditDto.TenantId, rowInformation))
                {
                    return Ok(rowInformation);
                }
            }

            // The 401 carries an empty set of authentication challenge headers.
            return new UnauthorizedResult(new AuthenticationHeaderValue[]{}, this);
        }

        /// <summary>
        /// The checks run from cheapest to most involved and stop at the first true. A user with
        /// global read access therefore skips all site, group and team lookups, and the Exchange
        /// check runs only when everything else has failed.
        /// </summary>
        private async Task< bool> hasAccessAsync(int tenantId, System.Collections.Generic.List<AuditRowDetailsDTO> rowInformation)
        {
            await new SynchronizationContextRemover();

            // One security context is built from the current User and shared by every check below.
            var pointSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            if (pointSecurityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                return true;
            }

            if (await hasSiteAccessAsync(tenantId, rowInformation, pointSecurityContext))
            {
                return true;
            }

            if (await hasGroupAccessAsync(tenantId, rowInformation, pointSecurityContext))
            {
                return true;
            }
            
            if (await hasTeamAccessAsync(tenantId, rowInformation, pointSecurityContext))
            {
                return true;
            }

            return hasExchangeAccess(tenantId, rowInformation, pointSecurityContext);
        }

        private async Task<bool> hasGroupAccessAsync(int tenantId, System.Collections.Generic.IEnumerable<AuditRowDetailsDTO> rowDetails, IPointSecurityContext pointSecurityContext)
        {
            await new SynchronizationContextRemover();

            // The property name must match exactly, with the same case, and only the first
            // "GroupID" detail is used. If its value is not a valid GUID, the result is false
            // without calling the service.
            var groupRowDetail = rowDetails.FirstOrDefault(r => r.PropertyName.Equals("GroupID"));

            return groupRowDetail != null && Guid.TryParse(groupRowDetail.Value.ToString(), out var groupGuid) &&
                   await _auditSecurityService.DoesUserHaveAccessToGroupAsync(tenantId, groupGuid, pointSecurityContext);
        }
        
        private async Task<bool> hasTeamAccessAsync(int tenantId, System.Collections.Generic.IEnumerable<AuditRowDetailsDTO> rowDetails, IPointSecurityContext pointSecurityContext)
        {
            await new SynchronizationContextRemover();

            var teamGuidDetail = rowDetails.FirstOrDefault(r => r.PropertyName.Equals("TeamGuid"));

            if (teamGuidDetail != null)
            {
                // The team value is passed as a string, with no GUID parse. Access to a team is
                // then decided by the user's access to the unified group it maps to, through its
                // GroupObjectID. An unknown team gives false.
                var unifiedGroup = await _unifiedGroupsRepository.GetUnifiedGroupByIdTeamGuid(teamGuidDetail.Value.ToString());

                if (unifiedGroup != null)
                {
                    return await _auditSecurityService.DoesUserHaveAccessToGroupAsync(tenantId, unifiedGroup.GroupObjectID, pointSecurityContext);
                }
            }

            return false;

        }

        private async Task<bool> hasSiteAccessAsync(int tenantId, System.Collections.Generic.IEnumerable<AuditRowDetailsDTO> rowDetails, IPointSecurityContext pointSecurityContext)
        {
            await new SynchronizationContextRemover();

            var siteGuidRowDetails = rowDetails.FirstOrDefault(r => r.PropertyName.Equals("Site"));

            // Works like the group check: the first "Site" detail must parse as a GUID before the
            // service is asked about site access.
            return siteGuidRowDetails != null && Guid.TryParse(siteGuidRowDetails.Value.ToString(), out var siteGuid) &&
                   await _auditSecurityService.DoesUserHaveAccessToSiteAsync(tenantId, siteGuid, pointSecurityContext);
        }
        
        /// <summary>
        /// This is the only check that does not await anything. It reads the base permissions again
        /// for the same tenant.
        /// </summary>
        private bool hasExchangeAccess(int tenantId, System.Collections.Generic.IEnumerable<AuditRowDetailsDTO> rowDetails, IPointSecurityContext pointSecurityContext)
        {
            var workloadRowDetails = rowDetails.FirstOrDefault(r => r.PropertyName.Equals("Workload"));

            if (workloadRowDetails == null)
            {
                return false;
            }

            var baseSecurityContext = pointSecurityContext.GetBasePermissions(tenantId);
            // Only a workload value of exactly "Exchange" counts, and the user also needs Exchange
            // log read access. Any other workload gives false.
            return workloadRowDetails.Value.ToString().Equals("Exchange") &&
                   baseSecurityContext.HasExchangeLogReadAccess;
        }


        [HttpPost]
        [Route("selected-row-audit-info")]
        public async Task<IHttpActionResult> GetSelectedRowAuditInfo([FromBody] AuditInfoDTO auditInfoDto)
        {
            await new SynchronizationContextRemover();

            // Hands the posted DTO to the audit service and returns its result unchanged.
            var auditInfo = await _auditService.GetSelectedRowAuditInfo(auditInfoDto, CancellationToken.None);
            return Ok(auditInfo);
        }
    }

    /// <summary>
    /// Request body for row-information. TenantId is the tenant's database id, which
    /// GetRowInformationAsync resolves to a GUID. CreationTime is used only for lookups by GUID id.
    /// </summary>
    public class AuditDetailDto
    {
        public int TenantId { get; set; }
        public Guid TenantGuid { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
