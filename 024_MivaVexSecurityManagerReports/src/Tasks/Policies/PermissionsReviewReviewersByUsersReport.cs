/*
 * Turns the site-by-reviewer tree of the base report into a user-by-site tree for the same tenant.
 * Reviewer nodes from every site are merged by principal through an equality comparer on id and
 * entity type. Each user collects mapped copies of the sites it appears under, carrying that
 * site's reviewing status and role. The user nodes are then reset to neutral values, given enable
 * and disable actions and the list of their site ids, and returned under a new root sorted by
 * name.
 */
using AutoMapper;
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
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Tasks.Policies
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReviewReviewersByUsersReport, "Access Reviewers")]
    public class PermissionsReviewReviewersByUsersReport : PermissionsReviewReviewersBySitesReport
    {
        public PermissionsReviewReviewersByUsersReport(ITenantRepository tenantRepository, IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository, IMapper mapper, IPrincipalRepository principalRepository, IPointRolesService pointRolesService, ISitesRepository sitesRepository) : base(tenantRepository, permissionsReviewPolicyRepository, mapper, principalRepository, pointRolesService, sitesRepository)
        {
        }

        protected override async Task<PermissionsReviewReviewersTreeViewModel> loadDataInternal()
        {
            // The base tree is already sorted by site name, so the first site under which a
            // principal appears supplies the node that serves as that user's key.
            var treeData = await base.loadDataInternal();

            var rootNode = new PermissionsReviewReviewersTreeViewModel();

            // The comparer makes the reviewer nodes of one principal, taken from different sites,
            // count as a single key, so each user appears once.
            var userDict = new Dictionary<TreeListData, List<TreeListData>>(new TreeListComparer());

            foreach (var siteNode in treeData.Children)
            {
                foreach (var userNode in siteNode.Children)
                {
                    // Each user-site pairing gets its own mapped copy of the site node, so
                    // per-user Reviewing and Role values do not overwrite the site node in the
                    // base tree.
                    var node = _mapper.Map<PermissionsReviewReviewersTreeViewModel>(siteNode as PermissionsReviewReviewersTreeViewModel);

                    var userModel = userNode as PermissionsReviewReviewersTreeViewModel;

                    node.Reviewing = userModel.Reviewing;

                    node.Role = userModel.Role;

                    if (userDict.ContainsKey(userNode))
                    {
                        if (!userDict[userNode].Contains(siteNode))
                        {
                            userDict[userNode].Add(node);
                        }
                    }
                    else
                    {
                        userDict.Add(userNode, new List<TreeListData>() { node });
                    }
                }
            }

            var users = userDict.Keys.Select(user =>
            {

                var userModel = user as PermissionsReviewReviewersTreeViewModel;
                // The key is the reviewer node taken from the base tree and is changed in place;
                // its per-site status and role are cleared because they now live on the site
                // children.
                userModel.Reviewing = ReviewingStatusEnum.None;

                userModel.Role = string.Empty;

                userModel.Actions = new List<string>() { RowActions.EnableUserAsReviewer, RowActions.DisableUserAsReviewer };

                userModel.SiteIds = new List<int>();

                // Each site copy becomes a leaf under the user, gains the action that flips its
                // current status and takes on the user's sign-in state.
                user.Children = userDict[user].Select(siteNode =>
                {
                    var siteModel = siteNode as PermissionsReviewReviewersTreeViewModel;

                    siteNode.Children = null;
                    siteNode.HasChildren = false;
                     
                    // A site where the user is NotReviewing gets the enable action; any other
                    // status gets the disable action.
                    siteNode.Actions.Add(siteModel.Reviewing == ReviewingStatusEnum.NotReviewing ? RowActions.EnableUserAsReviewer : RowActions.DisableUserAsReviewer);
                    siteModel.ParentId = user.DatabaseId;
                    siteModel.SignInEnabled = userModel.SignInEnabled;

                    userModel.SiteIds.Add(siteNode.DatabaseId);

                    return siteNode;
                }).ToList();

                user.Children = user.Children.OrderBy(c => c.Name).ToList();

                return user;
            });


            // The Select above is deferred, so the user and site nodes are altered only here, when
            // OrderBy enumerates it.
            rootNode.Children.AddRange(users.OrderBy(n => n.Name));

            return rootNode;
        }


        /// <summary>
        /// Two nodes match when they share the runtime type, the HasChildren flag, DatabaseId and
        /// EntityType; names and all other fields are ignored.
        /// </summary>
        private class TreeListComparer : IEqualityComparer<TreeListData>
        {
            public bool Equals(TreeListData x, TreeListData y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                if (x.GetType() != y.GetType()) return false;
                return x.HasChildren == y.HasChildren &&
                        x.DatabaseId == y.DatabaseId &&
                        x.EntityType == y.EntityType;
            }

            public int GetHashCode(TreeListData obj)
            {
                // Uses only fields that Equals also compares, so equal nodes hash alike; for
                // DatabaseId 5 the result is 65 plus the EntityType hash code.
                return obj.DatabaseId.GetHashCode() * 13 + obj.EntityType.GetHashCode();
            }
        }
    }
}
