/*
 * Builds a two-level tree of access reviewers for one tenant: a root whose children are the sites
 * that have a review policy, each holding one child per reviewer of that site. Sites come from the
 * policy repository, and reviewers are fetched for those site ids and the role types the roles
 * service returns. Principals are loaded in one batch to supply names and account state. Each
 * reviewer is marked Reviewing or NotReviewing, and a site records how many of its reviewers are
 * both reviewing and able to sign in. Sites and reviewers are sorted by name, and a derived report
 * reuses this tree.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Localization;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Tasks.Policies
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewReviewersBySitesReport, "Access Reviewers")]
    [ReportSecurity(PointRBSBasePermissionsEnum.Basic)]
    public class PermissionsReviewReviewersBySitesReport : ReportBase<PermissionsReviewReviewersTreeViewModel, PermissionsReviewReviewersTreeViewModel>
    {
        protected readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;

        protected readonly IMapper _mapper;

        protected readonly IPrincipalRepository _principalRepository;

        protected readonly IPointRolesService _pointRolesService;

        protected readonly ISitesRepository _sitesRepository;
  
        public PermissionsReviewReviewersBySitesReport(ITenantRepository tenantRepository,
            IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository, IMapper mapper, IPrincipalRepository principalRepository, IPointRolesService pointRolesService, ISitesRepository sitesRepository) : base(
               tenantRepository)
        {
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _mapper = mapper;
            _principalRepository = principalRepository;
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
            // The tree control type pairs with the single root node returned below rather than a
            // collection of rows.
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
        }

        protected override async Task<PermissionsReviewReviewersTreeViewModel> loadDataInternal()
        {
            // Takes the first tenant from the tenants filter, or 0 when the filter holds none.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
              
            var roleTypes = _pointRolesService.GetRolesWithAccessForPointCollaborators();
            var rootNode = new PermissionsReviewReviewersTreeViewModel();

            var sitesWithPolicies = await _permissionsReviewPolicyRepository.GetSitesWithPolicy(tenantId, true);

            var sites = sitesWithPolicies.Select(s => s.DatabaseId).ToList();


            var permissionReviewers = await _permissionsReviewPolicyRepository.GetAllPermissionReviewers(tenantId, sites, roleTypes.Cast<int>());

            // Groups reviewers by site so that each site's reviewers are found with one lookup;
            // GroupBy gives unique keys, so ToDictionary cannot meet a duplicate here.
            var siteReviewersDict = permissionReviewers.GroupBy(s => s.ConnectedSiteID).Select(x => x).ToDictionary(x => x.Key,
                        x => x.ToList());

            var principalsIds = permissionReviewers.Select(s => s.PrincipalId).Distinct();

            // Principals are loaded once for all reviewers and keyed by PrincipalID; a duplicate
            // PrincipalID in the result would make ToDictionary throw.
            var principals = (await _principalRepository.GetAllPrincipals(tenantId, principalsIds.ToList(), CancellationToken.None)).ToDictionary(p => p.PrincipalID);


            foreach (var siteNode in sitesWithPolicies)
            {
                 
                var node = _mapper.Map<SiteWithPolicy, PermissionsReviewReviewersTreeViewModel>(siteNode, opt => opt.AfterMap((src, dest) =>
                  {
                      dest.Actions = ActionsHelper.GetPermissionsReviewNodeActions(dest.SiteType, true, false);
                  })); 

                // A site with no reviewer group is still shown, as a node without reviewer
                // children.
                if (!siteReviewersDict.ContainsKey(siteNode.DatabaseId))
                {
                    rootNode.Children.Add(node);
                }
                else
                {
                    var enabledPolicyPrincipalCnt = 0;
                    foreach (var reviewer in siteReviewersDict[siteNode.DatabaseId])
                    {
                        // The indexer throws if a reviewer's principal was not returned by the
                        // batch load, so every reviewer's PrincipalId must resolve.
                        var principal = principals[reviewer.PrincipalId];

                        // A reviewer that is blacklisted or not enabled by the policy is
                        // NotReviewing; only a reviewer that is neither counts as Reviewing.
                        var status = reviewer.IsBlacklisted || !reviewer.EnabledByPolicy ? ReviewingStatusEnum.NotReviewing : ReviewingStatusEnum.Reviewing;

                        var reviewerActions = status == ReviewingStatusEnum.Reviewing ? ActionsHelper.GetPermissionsReviewNodeActions(node.SiteType, false, true) :
                            ActionsHelper.GetPermissionsReviewNodeActions(node.SiteType, false, false);

                        // A missing AccountEnabled value is taken as enabled; after that, a
                        // deleted principal is treated as unable to sign in whatever the flag
                        // says.
                        var signInEnabled = principal.AccountEnabled ?? true;
                        

                        signInEnabled &= !principal.IsDeleted;

                        // Example: a site has three reviewers, one blacklisted, one reviewing but
                        // deleted, and one reviewing with an enabled account; it ends with a count
                        // of 1.
                        enabledPolicyPrincipalCnt += (status == ReviewingStatusEnum.Reviewing && signInEnabled) ? 1 : 0;


                        // The node's SignInEnabled carries only the account flag and reports
                        // deletion separately through IsDeleted, while the counter above combines
                        // both.
                        var reviewerNode = new PermissionsReviewReviewersTreeViewModel()
                        {
                            DatabaseId = reviewer.PrincipalId,
                            EntityType = EntityTypeEnum.User,
                            Name = principal.DisplayName,
                            Role = reviewer.RoleBaseSecurityType.GetDescription(),
                            Reviewing = status,
                            PrincipalType = PrincipalTypeEnum.Person,
                            Actions = reviewerActions,
                            ParentId = siteNode.DatabaseId,
                            SiteType = node.SiteType,
                            SignInEnabled = principal.AccountEnabled ?? true,
                            IsDeleted = principal.IsDeleted,
                            IsExternalUser = principal.ExternalUser
                        };

                        node.Children.Add(reviewerNode);
                    }

                    // With a count of 0, ActiveReviewers and HasActiveReviewers keep whatever
                    // values the mapper produced.
                    if (enabledPolicyPrincipalCnt > 0)
                    {
                        node.ActiveReviewers = enabledPolicyPrincipalCnt;
                        node.HasActiveReviewers = true;
                    }

                    // Each reviewer child takes the site's active-reviewer state, read from
                    // whether ActiveReviewers now holds a value.
                    node.Children.ForEach(c => (c as PermissionsReviewReviewersTreeViewModel).HasActiveReviewers = node.ActiveReviewers.HasValue);

                    node.Children = node.Children.OrderBy(c => c.Name).ToList();

                    rootNode.Children.Add(node);
                }
            }
            
            // Sites are sorted by name only after all of them are added, whichever branch added
            // them.
            rootNode.Children = rootNode.Children.OrderBy(c => c.Name).ToList();

            return rootNode;
        }
    }
}
