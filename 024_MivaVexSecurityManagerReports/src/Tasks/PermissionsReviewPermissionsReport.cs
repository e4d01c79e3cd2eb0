/*
 * Extends the permissions tree report for access reviews. When the site's review policy covers
 * only guests, it narrows the loaded tree to external users, and it attaches action commands and
 * audit data to each node. loadDataInternal first builds the full tree through the base report,
 * then reads the policy for _siteId and may prune the tree in place.
 * ApplyActionCommandsRecursively walks the same tree, resolves the selected site collection from
 * the current filters and stamps its GUID on user nodes.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.PermissionReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    /// <summary>
    /// Registered under the PermissionsReview_Permissions report type with multi-row selection.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.PermissionsReview_Permissions, "Users", SelectionType = Business.Enums.GridSelectionTypeEnum.Multi)]
    public class PermissionsReviewPermissionsReport : PermissionsReport
    {
        private readonly ISitesRepository _siteRepository;
        private readonly ITaskRepository _taskRepository;

        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        public PermissionsReviewPermissionsReport(ISiteService siteService, ISitesRepository siteRepository, ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IPrincipalRepository principalRepository,ITaskRepository taskRepository, IPermissionsReviewPolicyService permissionsReviewPolicyService, IMapper mapper) : base(siteService, tenantRepository, sharePointObjectsRepository, unifiedGroupsRepository, principalRepository, mapper)
        {
            _siteRepository = siteRepository;
            _taskRepository = taskRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
        }
        protected override async Task<TreeListData> loadDataInternal()
        {
            var data = await base.loadDataInternal();
            //if the review scope is External Users, then remove all access given to non external users
            var siteConfig = await _permissionsReviewPolicyService.GetPolicyConfigForSite(_siteId);
            // Masking with both flags keeps only the two scope bits that matter. Equality with
            // GuestMembers means guests are in scope and internal members are not. GuestMembers
            // alone gives GuestMembers and prunes, while InternalMembers|GuestMembers gives both
            // flags and keeps the full tree; a null policy also keeps it.
            if (siteConfig != null && (siteConfig.ReviewScope & (MivaVex.SecurityManager.Base.Enums.Tasks.Policies.ReviewScopeEnum.InternalMembers | MivaVex.SecurityManager.Base.Enums.Tasks.Policies.ReviewScopeEnum.GuestMembers)) == MivaVex.SecurityManager.Base.Enums.Tasks.Policies.ReviewScopeEnum.GuestMembers)
            {
                return pruneGuestMembers(data);
            }
            return data;
        }
        
        private TreeListData pruneGuestMembers(TreeListData data)
        {
            // Top-down pass that removes user nodes which are not external at each level, then
            // recurses into the survivors. Every child must be a UserPermissionsTreeViewModel, or
            // the cast throws.
            void PruneGuests(TreeListData node)
            {
                node.Children.RemoveAll(x =>
                {
                    var nodeCast = (UserPermissionsTreeViewModel)x;
                    return nodeCast.PrincipalType == PrincipalTypeEnum.User && !nodeCast.IsExternalUser;
                });
                node.Children.ForEach(PruneGuests);
            }

            // Bottom-up pass in which children are cleaned first. A group whose members were all
            // removed becomes childless and is dropped at its parent's level in the same pass.
            // User nodes are kept even with no children, and the root itself is never removed.
            void PruneEmpty(TreeListData node)
            {
                node.Children.ForEach(PruneEmpty);
                node.Children.RemoveAll(x => ((UserPermissionsTreeViewModel)x).PrincipalType != PrincipalTypeEnum.User && !x.HasChildren);
            }
            // PruneGuests must run first so that PruneEmpty sees the groups it emptied. Both
            // mutate data in place, and the same instance is returned.
            PruneGuests(data);
            PruneEmpty(data);
            return data;
        }
        
        public override void ApplyActionCommandsRecursively(
            IEnumerable<UserPermissionsTreeViewModel> nodes,
            UserPermissionsTreeViewModel parent,
            bool spoHasUniquePermissions)
        {
            // FirstOrDefault yields 0 when no site collection is selected. Each recursive call
            // repeats this filter read and the blocking repository lookup.
            var siteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();
            var site = _siteRepository.GetConnectedSiteCollectionByDbId(siteId, _cancellationToken).GetAwaiter().GetResult();
            var siteGuid = site?.Guid.ToString();
            // With no connected site found, the base implementation handles this level and
            // everything below it, and no site GUID is added.
            if (siteGuid is null)
            {
                base.ApplyActionCommandsRecursively(nodes, parent, spoHasUniquePermissions);
                return;
            }
            foreach (var item in nodes)
            {
                item.Actions = ActionsHelper.GetActions(item, parent, spoHasUniquePermissions,
                    ReportType);
                if (item.PrincipalType == PrincipalTypeEnum.User)
                {
                    // Only user nodes get audit data: external users are tagged as such, others as
                    // within-tenant, and the site GUID is appended to their AuditItem list.
                    item.AuditInfoType = item.IsExternalUser ? AuditInfoEnum.PermissionsForExternalUser : AuditInfoEnum.UserWithinTenant;
                    item.AuditItem.Add(siteGuid);
                }

                // The current item becomes the parent, so ActionsHelper sees each child in the
                // context of its containing node.
                ApplyActionCommandsRecursively(item.Children.Cast<UserPermissionsTreeViewModel>(), item, spoHasUniquePermissions);
            }
        }
        
        /// <summary>
        /// The dataType argument is ignored; columns always come from the review-specific tree
        /// model.
        /// </summary>
        protected override System.Collections.Generic.List<ColumnDefinition> generateReportColumnDefinitions(System.Type dataType = null)
        {
            return base.generateReportColumnDefinitions(typeof(Business.Models.GridViewModels.Tasks.PermissionsReviewUserPermissionsTreeViewModel));
        }

    }
}
