/*
 * Reads approval requests from an Entity Framework context and projects them into application DTOs
 * for four kinds of lookup: the responses to one request, a tenant's requests for an item type,
 * the requests a user sent or received, and the staged details of one request. Every query goes
 * through the single PointDbContext passed to the constructor, and no other state is kept. Both
 * GetDetails overloads hand a different predicate to getDetailsCore, which also limits results to
 * requests the user made or was asked to answer. Item types other than
 * "PROVISION_RESOURCE_REQUEST" raise NotSupportedException where GetApprovalRequests and the
 * details path map them.
 */
using MivaVex.Point.Approvals.Application.ApprovalRequests;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForItemType;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using System;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Point.Application.SeedWork.Exceptions;
using System.Data.Entity;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestResponses;

namespace MivaVex.Point.Approvals.Infrastructure.Application.ApprovalRequests
{
    class ApprovalRequestQueries : IApprovalRequestQueries
    {
        /// <summary>
        /// Context shared by every query in this class; its lifetime is owned by whoever constructs
        /// the instance.
        /// </summary>
        PointDbContext _dbContext;
        public ApprovalRequestQueries(PointDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<List<ApprovalRequestResponseDto>> GetApprovalRequestResponses(object requestId)
        {

            // requestId must hold a boxed int, because the cast here fails for any other boxed
            // type.
            var request = await _dbContext.ApprovalRequests.FirstOrDefaultAsync(x => x.Id == (int)requestId);

            if (request == null)
                throw new ResourceMissingException("Approval Request", requestId);

            // This projection is LINQ to Objects over the fetched entity's response collection and
            // is not part of the database query.
            return request.ApprovalRequestResponses.Select(x => new ApprovalRequestResponseDto
            {
                ApproverId = x.ApproverId,
                StageId = x.StageId,
                Status = (ApproverResponseStatusEnum)x.Status,
            }).ToList();
        }

        public async Task<IEnumerable<ApprovalRequestDto>> GetApprovalRequestsForItemType(int tenantId, string itemType)
        {
            // Rows without a provision resource request id are filtered out, so the int cast in
            // the projection never meets null. While a request is Processing, ApproverIds leaves
            // out responses whose status is None; once the request has any other status, every
            // response is listed.
            var list = await (_dbContext.ApprovalRequests.Where(x => x.TenantId == tenantId && x.RequestItem_Type == itemType && x.RequestItem_ProvisionResourceRequestId != null)
                .Select(x => new ApprovalRequestDto
                {
                    Id = x.Id,
                    ApprovableItemId = (int)x.RequestItem_ProvisionResourceRequestId,
                    ApprovableItemName = x.RequestItem_Name,
                    ApproverIds = x.ApprovalRequestResponses.Where(resp => x.Status != (int)ApprovalRequestStatusEnum.Processing || resp.Status != (int)ApproverResponseStatusEnum.None).Select(resp => resp.Principal.PrincipalID),
                    RequestDate = x.RequestedOn,
                    RequestedById = x.RequesterId,
                    Status = (ApprovalRequestStatusEnum)x.Status,
                    ResolvedOn = x.ResolvedOn
                })).ToListAsync();

            return list;
        }

        /// <summary>
        /// The type is a flag set, and the default asks for both directions.
        /// </summary>
        public async Task<IEnumerable<ApprovalRequestsDto>> GetApprovalRequests(int userId, ApprovalRequestsTypeEnum type = (ApprovalRequestsTypeEnum.Received | ApprovalRequestsTypeEnum.Sent))
        {
            // For example, type = Received makes incoming true and outgoing false, so only the
            // approver branch of the filter below can match.
            var incoming = (type & ApprovalRequestsTypeEnum.Received) == ApprovalRequestsTypeEnum.Received;
            var outgoing = (type & ApprovalRequestsTypeEnum.Sent) == ApprovalRequestsTypeEnum.Sent;

            // Sent requests match on the requester; received ones need a response from the user
            // whose status is not None, so approvers not yet reached don't see the request.
            // CanBeResolved is true only while the user's own response is Pending. When the user
            // is both requester and approver, Type is reported as Sent.
            var requestQuery = _dbContext.ApprovalRequests.Include(x => x.ProvisioningRequest)
                .Where(x => (outgoing && x.Principal.PrincipalID == userId) || (incoming && x.ApprovalRequestResponses.Any(resp => resp.ApproverId == userId && ((int)resp.Status) != ((int)ApproverResponseStatusEnum.None))))
                .Select(x => new
                {
                    RequestId = x.Id,
                    Status = x.Status,
                    RequestDate = x.RequestedOn,
                    RequestedBy = x.Principal.DisplayName,
                    RequestedByAadId = x.Principal.Id,
                    RequestName = x.RequestItem_Name,
                    RequestItemType = x.RequestItem_Type,
                    CanBeResolved = x.ApprovalRequestResponses.Any(resp => resp.ApproverId == userId && ((int)resp.Status) == ((int)ApproverResponseStatusEnum.Pending)),
                    TemplateName = x.ProvisioningRequest.ResourceTemplate.Name,
                    SentToAadIds = x.ApprovalRequestResponses.Where(resp => x.Status != (int)ApprovalRequestStatusEnum.Processing || ((int)resp.Status) != ((int)ApproverResponseStatusEnum.None)).Select(resp => resp.Principal.Id),
                    Type = x.Principal.PrincipalID == userId ? ApprovalRequestsTypeEnum.Sent : ApprovalRequestsTypeEnum.Received
                });


            // The query runs here, and the item-type check and DTO construction below happen in
            // memory on the results.
            var list = await requestQuery.ToListAsync();

            return list.Select(x =>
            {
                // One row of another item type makes the whole call throw, not just skip that row.
                if (x.RequestItemType != "PROVISION_RESOURCE_REQUEST")
                {
                    throw new NotSupportedException("only provisioning requests currently supported");
                }

                return new ApprovalRequestsDto
                {
                    RequestId = x.RequestId,
                    Status = (ApprovalRequestStatusEnum)x.Status,
                    RequestDate = x.RequestDate,
                    RequestedBy = x.RequestedBy,
                    RequestedByAadId = x.RequestedByAadId,
                    RequestName = x.RequestName,
                    RequestItemType = x.RequestItemType,
                    CanBeResolved = x.CanBeResolved,
                    RequestItemProperties = new ResourceProvisioningItemPropertiesDto
                    {
                        TemplateName = x.TemplateName
                    },
                    SentToAadIds = x.SentToAadIds,
                    Type = x.Type,
                };
            }).ToList();
        }

        /// <summary>
        /// A null from getDetailsCore covers both a missing id and a request the user is not part
        /// of, and both give ResourceMissingException.
        /// </summary>
        public async Task<ApprovalRequestDetailsDto> GetDetails(int approvalRequestId, int userId)
        {
            var details = await getDetailsCore(x => x.Id == approvalRequestId, userId);

            if (details == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequestDetailsDto), approvalRequestId);
            }

            return details;
        }

        public async Task<ApprovalRequestDetailsDto> GetDetails(string type, object itemIdentifier, int userId)
        {
            if (type != "PROVISION_RESOURCE_REQUEST")
            {
                throw new NotSupportedException(type + " is not currently supported");
            }

            // itemIdentifier must hold a boxed int, or this cast fails before any query runs.
            var itemId = (int)itemIdentifier;

            var details = await getDetailsCore(x => x.RequestItem_ProvisionResourceRequestId == itemId, userId);

            if (details == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequestDetailsDto), itemIdentifier);
            }

            return details;
        }

        private async Task<ApprovalRequestDetailsDto> getDetailsCore(Expression<Func<SecurityManager.DataLayer.ApprovalRequest, bool>> findPredicate, int userId)
        {
            // The include string loads each response together with its principal. The Where keeps
            // requests the user made or has any response on, whatever that response's status, and
            // findPredicate then picks the first match.
            var req = await _dbContext.ApprovalRequests.Include("ApprovalRequestResponses.Principal")
                    .Where(x => x.Principal.PrincipalID == userId || x.ApprovalRequestResponses.Any(resp => resp.ApproverId == userId))
                    .FirstOrDefaultAsync(findPredicate);

            if (req == null)
            {
                return null;
            }

            return new ApprovalRequestDetailsDto
            {
                RequestName = req.RequestItem_Name,
                RequestId = req.Id,
                Status = (ApprovalRequestStatusEnum)req.Status,
                Requester = new RequesterDto
                {
                    DisplayName = req.Principal.DisplayName,
                    AadId = req.Principal.Id,
                    Id = req.Principal.PrincipalID
                },
                RequestedOn = req.RequestedOn,
                RequestItemType = req.RequestItem_Type,
                RequestItemId = getRequestItemIdBasedOnType(req),
                Stages = req.ApprovalRequestProcessStages.Select(x =>
                {
                    var respList = x.ApprovalRequestResponses;
                    // The first response that approved or rejected is reported as the stage's
                    // resolver. If none has, Comment, ResolvedBy and ResolvedOn stay null.
                    var by = respList.FirstOrDefault(resp => resp.Status == (int)ApproverResponseStatusEnum.Approved || resp.Status == (int)ApproverResponseStatusEnum.Rejected);
                    return new ApprovalRequestStageDto
                    {
                        StageId = x.StageId,
                        Comment = by?.Comment,
                        ResolvedBy = by?.ApproverId,
                        ResolvedOn = by?.ResolvedOn,
                        Status = (ApprovalProcessStageStatusEnum)x.Status,
                        Approvers = (respList.Select(y => new ApproverDto
                        {
                            Id = y.Principal.PrincipalID,
                            DisplayName = y.Principal.DisplayName,
                            AadId = y.Principal.Id.Value,
                        })).ToList()
                    };
                }).ToList(),
            };
        }

        /// <summary>
        /// Maps a request's item type to the id of the item it concerns, and throws for any type
        /// other than provisioning.
        /// </summary>
        int? getRequestItemIdBasedOnType(SecurityManager.DataLayer.ApprovalRequest req)
        {
            switch (req.RequestItem_Type)
            {
                case "PROVISION_RESOURCE_REQUEST":
                    return req.RequestItem_ProvisionResourceRequestId;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Item properties attached only to provisioning requests, carrying the resource template's
        /// name into ApprovalRequestsDto.
        /// </summary>
        class ResourceProvisioningItemPropertiesDto : ApprovalRequestItemPropertiesDto
        {
            public string TemplateName { get; set; }
        }
    }
}
