/*
 * Reads resource provisioning requests from the SSMEntities database and shapes them into query
 * results, opening a new context for each call. Each request stores its resource as a JSON string
 * whose concrete type comes from the request's provision type, and only Microsoft Teams can be
 * deserialized. The details query turns team member user ids into principal records and splits
 * them into owners and plain members. The listing query joins each request with the approval
 * requests fetched from the approvals module, matched by request id. The count and active-request
 * checks filter on tenant, template, provision type and state.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForItemType;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails.ProvisionObject;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.Point.Provisioning.Infrastructure.ResourceProvisionRequests
{
    /// <summary>
    /// Read-side query service for provisioning requests; it only reads and never writes back to
    /// the database.
    /// </summary>
    public class ResourceProvisioningRequestQueries : IResourceProvisioningRequestQueries
    {
        /// <summary>
        /// Used only by GetProvisioningRequests, to fetch the approval requests for provisioning
        /// items.
        /// </summary>
        private readonly IApprovalsModule _approvalsModule;

        public ResourceProvisioningRequestQueries(IApprovalsModule approvalsModule)
        {
            _approvalsModule = approvalsModule;
        }

        /// <summary>
        /// Throws ResourceMissingException when no row has this id. Stored integers are cast
        /// straight to the state and type enums. The provision object is built while this context
        /// is still open, and the team lookup opens a second context of its own.
        /// </summary>
        public async Task<ResourceProvisionRequestDetailsDto> GetProvisionRequestDetails(int requestId)
        {
            using (var context = new SSMEntities())
            {
                var provisionRequest = await context.ProvisioningRequests.FirstOrDefaultAsync(x => x.ID == requestId);

                if (provisionRequest == null)
                    throw new ResourceMissingException("Provision Request", requestId);

                var provisionRequestDetailsDto = new ResourceProvisionRequestDetailsDto
                {
                    State = (ResourceProvisionStateEnum) provisionRequest.State,
                    ProvisionObject = await getProvisionObjectBasedOnType(provisionRequest),
                    ProvisionRequestType = (ResourceProvisionTypeEnum) provisionRequest.ResourceProvisionType
                };

                return provisionRequestDetailsDto;
            }
        }

        /// <summary>
        /// The JSON does not name its own type, so the resource type picks the target class. Any
        /// type other than MicrosoftTeam throws NotSupportedException, and because every caller
        /// goes through here, one such row makes the listing and nickname checks throw as well.
        /// </summary>
        private ProvisionObjectBase deserializeProvisionObject(string provisionObject,
            ResourceProvisionTypeEnum resourceType)
        {
            switch (resourceType)
            {
                case ResourceProvisionTypeEnum.MicrosoftTeam:
                    return JsonConvert.DeserializeObject<MicrosoftTeam>(provisionObject);

                default:
                    throw new NotSupportedException($"Mapping for provision type: {resourceType} not defined");
            }
        }

        private async Task<ProvisionObjectBaseDto> getProvisionObjectBasedOnType(ProvisioningRequest request)
        {
            var provisionObject = deserializeProvisionObject(request.ProvisionObject,
                (ResourceProvisionTypeEnum)request.ResourceProvisionType);

            // Switches on the runtime type of the deserialized object; any subtype other than
            // MicrosoftTeam falls to the default branch and throws.
            switch (provisionObject)
            {
                case MicrosoftTeam microsoftTeam:

                    // This is a lazy sequence, and Entity Framework enumerates it when it turns
                    // the Contains below into an IN list of user ids.
                    var teamMembers = microsoftTeam.Members.Select(x => x.UserId);
                    
                    using (var context = new SSMEntities())
                    {
                        // Principal Id is nullable, so it is cast for the comparison, and the
                        // dictionary is keyed by that nullable value. If a member's UserId has no
                        // matching principal row, the indexer lookups below throw
                        // KeyNotFoundException.
                        var teamMemberDetails = await context.Principals.Where(x => teamMembers.Contains((Guid) x.Id))
                            .ToDictionaryAsync(x => x.Id, y => y);
                        
                        return new MicrosoftTeamDto
                        {
                            Name = microsoftTeam.Name,
                            TemplateName = request.ResourceTemplate.Name,
                            Description = microsoftTeam.Description,
                            IsPrivate = microsoftTeam.IsPrivate,
                            Members = microsoftTeam.Members
                                .Where(x => !x.Roles.Contains("owner"))
                                .Select(x =>
                                {
                                    var user = teamMemberDetails[x.UserId];

                                    return new TeamMemberDto
                                    {
                                        Id = user.Id.Value,
                                        DisplayName = user.DisplayName,
                                        PrincipalId = user.PrincipalID
                                    };
                                })
                                .ToList(),
                            Owners = microsoftTeam.Members
                                .Where(x => x.Roles.Contains("owner"))
                                .Select(x =>
                                {
                                    var user = teamMemberDetails[x.UserId];

                                    return new TeamOwnerDto
                                    {
                                        Id = user.Id.Value,
                                        DisplayName = user.DisplayName,
                                        PrincipalId = user.PrincipalID
                                    };
                                }).ToList(),
                        };
                    }

                default:
                    throw new NotSupportedException(
                        $"Mapping for provision type: {request.ResourceProvisionType} not defined");
            }
        }

        /// <summary>
        /// A request counts as active in New, ApprovalPending, Approved or Provisioning. Any other
        /// state does not count, so the method returns false when every request for the template is
        /// in some other state.
        /// </summary>
        public async Task<bool> HasActiveProvisioningRequests(int templateId)
        {
            var activeRequestStates = new List<int>
            {
                (int) ResourceProvisionStateEnum.New,
                (int) ResourceProvisionStateEnum.ApprovalPending,
                (int) ResourceProvisionStateEnum.Approved,
                (int) ResourceProvisionStateEnum.Provisioning
            };

            using (var entities = new SSMEntities())
            {
                // Contains on the local list is turned into an SQL IN clause, so only the
                // existence check runs in the database.
                return await entities.ProvisioningRequests
                    .Where(x => x.TemplateID == templateId)
                    .Where(x => activeRequestStates.Contains(x.State)).AnyAsync();
            }
        }

        /// <summary>
        /// Approval requests are fetched before the database query and indexed by ApprovableItemId,
        /// which is matched against the provisioning request id. ToDictionary throws
        /// ArgumentException if two approval requests share the same item id.
        /// </summary>
        public async Task<IEnumerable<ProvisioningRequestDto>> GetProvisioningRequests(int tenantId)
        {
            var approvalRequests = (await _approvalsModule.ExecuteQuery(
                    new GetApprovalRequestsForItemTypeQuery(ProvisionResourceApprovableItemType.Value.Type, tenantId)))
                .ToDictionary(x => x.ApprovableItemId);
                    
            using (var entities = new SSMEntities())
            {
                // The projection loads only the needed columns plus the template name through its
                // navigation property, and the enum casts are carried into the query.
                var requests = await entities.ProvisioningRequests
                    .Where(x => x.TenantID == tenantId)
                    .Select(x => new
                    {
                        Id = x.ID,
                        ResourceType = (ResourceProvisionTypeEnum) x.ResourceProvisionType,
                        ProvisionObject = x.ProvisionObject,
                        TemplateName = x.ResourceTemplate.Name,
                        State = (ResourceProvisionStateEnum) x.State,
                        x.ErrorMsg,
                        RequestedById = x.RequesterID,
                        x.RequestedOn
                    }).ToListAsync();

                // Select is deferred, so the mapping runs each time the caller enumerates the
                // result, after this context has been disposed. It reads only the in-memory list
                // and the approvals dictionary, and any deserialization error surfaces during that
                // enumeration.
                var resolved = requests.Select(x =>
                {
                    var resource = new ProvisioningRequestDto
                    {
                        Id = x.Id,
                        ResourceType = x.ResourceType,
                        Name = deserializeProvisionObject(x.ProvisionObject, x.ResourceType).Name,
                        TemplateName = x.TemplateName,
                        State = x.State,
                        ErrorMessage = x.ErrorMsg,
                        RequestedById = x.RequestedById,
                        RequestedDate = x.RequestedOn,
                    };
                    
                    // A request with no approval record keeps the default values of
                    // ApprovalRequestedFrom and ResolvedOn.
                    if (approvalRequests.TryGetValue(x.Id, out var approvalRequest))
                    {
                        resource.ApprovalRequestedFrom = approvalRequest.ApproverIds;
                        resource.ResolvedOn = approvalRequest.ResolvedOn;
                    }

                    return resource;
                });

                return resolved;
            }
        }

        /// <summary>
        /// The tenant filter always applies, and each optional filter is added only when it has a
        /// value. For example, resourceType MicrosoftTeam with a null state counts all of the
        /// tenant's team requests in every state.
        /// </summary>
        public async Task<int> GetProvisioningRequestsCount(int tenantId,
            ResourceProvisionTypeEnum? resourceType = null, ResourceProvisionStateEnum? state = null)
        {
            using (var context = new SSMEntities())
            {
                var requests = context.ProvisioningRequests.Where(x => x.TenantID == tenantId);

                if (resourceType.HasValue)
                    requests = requests.Where(x => x.ResourceProvisionType == (int) resourceType);

                if (state.HasValue)
                    requests = requests.Where(x => x.State == (int) state);

                return await requests.CountAsync();
            }
        }

        /// <summary>
        /// SQL narrows the rows to the tenant's active team requests. The nickname is stored only
        /// inside the serialized JSON, so it has to be compared in memory after loading.
        /// </summary>
        public async Task<bool> HasActiveTeamRequestWithMailNickname(int tenantId, string mailNickname)
        {
            using (var context = new SSMEntities())
            {
                var activeRequestStates = new List<int>
                {
                    (int) ResourceProvisionStateEnum.New,
                    (int) ResourceProvisionStateEnum.ApprovalPending,
                    (int) ResourceProvisionStateEnum.Approved,
                    (int) ResourceProvisionStateEnum.Provisioning
                };

                var activeTeamRequests = await
                    context.ProvisioningRequests
                        .Where(x => x.TenantID == tenantId)
                        .Where(x => x.ResourceProvisionType == (int) ResourceProvisionTypeEnum.MicrosoftTeam)
                        .Where(x => activeRequestStates.Contains(x.State))
                        .ToListAsync();

                return activeTeamRequests.Any(x => hasSameMailNickname(x, mailNickname));
            }
        }

        /// <summary>
        /// The direct cast holds because the caller only passes MicrosoftTeam-type rows, and the
        /// deserializer returns a MicrosoftTeam for that type. The comparison is ordinal and
        /// ignores case, so "Sales" matches "sales".
        /// </summary>
        private bool hasSameMailNickname(ProvisioningRequest request, string mailNickname)
        {
            var team = (MicrosoftTeam) deserializeProvisionObject(request.ProvisionObject,
                (ResourceProvisionTypeEnum) request.ResourceProvisionType);

            return string.Equals(team.MailNickname, mailNickname, StringComparison.OrdinalIgnoreCase);
        }
    }
}
