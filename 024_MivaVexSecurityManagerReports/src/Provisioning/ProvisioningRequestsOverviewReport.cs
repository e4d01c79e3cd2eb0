/*
 * Builds the Provisioning Requests report rows for one tenant from the provisioning module's
 * request list. The report uses a dropdown control and is gated by the request-viewing permission.
 * loadDataInternal runs in several steps. It reads the tenant from the current filters and queries
 * all requests for that tenant. It drops the pending ones, then loads every requester and approver
 * principal in one repository call. Finally it projects each request into a grid row, resolving
 * names from a dictionary of those principals. Two helpers turn the stored error text and the
 * provisioning type into display values.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Provisioning;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.Provisioning
{
    /// <summary>
    /// The security attribute ties the report to the ViewResourceProvisionRequests permission, and
    /// the descriptor registers it under ReportTypeEnum.ProvisioningRequests with an empty
    /// description and no tags.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.ViewResourceProvisionRequests)]
    [ReportDescriptor(ReportTypeEnum.ProvisioningRequests, "Provisioning Requests", "", new ReportTagEnum[] { })]
    public class ProvisioningRequestsOverviewReport : ReportBase<ProvisioningRequestsOverviewGridViewModel, IEnumerable<ProvisioningRequestsOverviewGridViewModel>>
    {
        // The fields are set once by the constructor and used only by loadDataInternal: the query
        // module, the principal lookup, and the mapper to the reviewer view model.
        private readonly IProvisioningModule _provisioningModule;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;


        public ProvisioningRequestsOverviewReport(ITenantRepository tenantRepository,
            IProvisioningModule provisioningModule, IPrincipalRepository principalRepository, IMapper mapper) : base(
            tenantRepository)
        {
            _provisioningModule = provisioningModule;
            _principalRepository = principalRepository;
            _mapper = mapper;
            // The report is shown with the dropdown control type.
            ReportSettings.ControlType = ReportControlTypeEnum.Dropdown;
        }

        // Requests are loaded for the selected tenant, then filtered in memory, so every
        // request the query returns is fetched before pending ones are dropped.
        protected override async Task<IEnumerable<ProvisioningRequestsOverviewGridViewModel>> loadDataInternal()
        {
            // Only the first tenant in the filter is used; with no tenant selected, FirstOrDefault
            // yields 0 and that id is passed to both the query and the principal lookup.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var requests = (await _provisioningModule.ExecuteQuery<IEnumerable<ProvisioningRequestDto>>(
                new GetAllProvisioningRequestsQuery(tenantId))).ToList();

                // Requests still in New or ApprovalRequestCreated count as pending and are left
                // out of the report.
                var pendingStates = new HashSet<ResourceProvisionStateEnum>
                {
                    ResourceProvisionStateEnum.New,
                    ResourceProvisionStateEnum.ApprovalRequestCreated
                };

                requests = requests.Where(x => !pendingStates.Contains(x.State)).ToList();

                // Requesters and approvers are merged and deduplicated, so a principal who both
                // requested and approved is fetched once; null or empty approver lists are
                // skipped.
                var requestedBy = requests.Select(x => x.RequestedById).Distinct().ToList();
                var sentTo = requests.Where(x => x.ApprovalRequestedFrom != null && x.ApprovalRequestedFrom.Any())
                    .SelectMany(x => x.ApprovalRequestedFrom).Distinct().ToList();
                var principalIds = requestedBy.Concat(sentTo).Distinct().ToList();
                // get user names
                var principals =
                    await _principalRepository.GetAllPrincipals(tenantId, principalIds, _cancellationToken);

                // ToDictionary throws if two mapped principals share a DatabaseId, and the lookups
                // below throw KeyNotFoundException for any id the repository did not return.
                var userMap = principals.Select(_mapper.Map<PermissionsReviewerUserViewModel>).ToList()
                    .ToDictionary(x => x.DatabaseId, x => x);

                // Select is lazy, so the dictionary lookups, getResourceType and
                // extractErrorMessage run only when the caller enumerates the rows, once per
                // enumeration.
                return requests.Select(x =>
                {
                    var principal = userMap[x.RequestedById];
                    return new ProvisioningRequestsOverviewGridViewModel
                    {
                        DatabaseId = x.Id,
                        Name = x.Name,
                        Template = x.TemplateName,
                        ResourceType = getResourceType(x.ResourceType),
                        Status = EnumExtensions.GetDescription(x.State),
                        ErrorMessage = extractErrorMessage(x.ErrorMessage),
                        SentTo = x.ApprovalRequestedFrom?.Select(p => userMap[p]) ?? Enumerable.Empty<PermissionsReviewerUserViewModel>(),
                        RequestedById = x.RequestedById,
                        RequestedBy = principal.Name,
                        PrincipalType = principal.PrincipalType,
                        IsExternalUser = principal.IsExternalUser,
                        SignInEnabled = principal.SignInEnabled,
                        IsDeleted = principal.IsDeleted,
                        RequestedDate = x.RequestedDate,
                        ResolvedOn = x.ResolvedOn
                    };
                });
        }

        // Pulls a readable message out of an embedded JSON error. For "Failed. ErrorMessage:
        // {"errors":[{"message":"Quota exceeded"}]}" it returns "Quota exceeded". Null or empty
        // input comes back unchanged.
        private string extractErrorMessage(string rawErrorMessage)
        {
            if (string.IsNullOrEmpty(rawErrorMessage))
                return rawErrorMessage;

            try
            {
                var regex = new Regex(@"ErrorMessage\s*:\s*(.*)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                var match = regex.Match(rawErrorMessage);

                // A successful match always contains the literal "ErrorMessage", so zero length
                // means no match and the raw text is returned.
                if (match.Length == 0)
                    return rawErrorMessage;

                // Group 1 holds everything after the colon up to the end of that line, because '.'
                // does not match a newline.
                var json = JObject.Parse(match.Groups[1].Value);
                // A missing "errors" array, an empty array or a missing "message" throws, and the
                // catch below returns the raw text instead.
                var msg =  json["errors"][0]["message"].Value<string>();
                return msg;
            }
            catch
            {
                return rawErrorMessage;
            }
        }

        // Maps the provisioning type onto the report resource type; any type other than a Microsoft
        // team throws while the rows are enumerated.
        private ResourceTypeEnum getResourceType(ResourceProvisionTypeEnum type)
        {
            switch (type)
            {
                case ResourceProvisionTypeEnum.MicrosoftTeam: return ResourceTypeEnum.Teams;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
