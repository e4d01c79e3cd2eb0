/*
 * Builds a nested tree of view models from an adjacency map that lists the child nodes under each
 * parent's DatabaseId. Each node at a level is mapped to T and given its site type, its actions
 * and any activity data. The level is then sorted, and each node is filled with its own children
 * by a recursive call on its DatabaseId. A parent id that is not in the map ends that branch with
 * an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Permissions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SiteContentReport;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.SPO.Model;
using System.Net.NetworkInformation;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class TreeStructureBuilder
    {
        public static List<TreeListData> CreateTreeStructure<T>(Dictionary<int, List<SharePointObjectNode>> input, int root, SiteTypeEnum siteType, ReportTypeEnum reportType, IMapper mapper) where T : SiteContentTreeViewModel
        {
            // This overload behaves like the one below with no activity data.
            return CreateTreeStructure<T>(input, root, siteType, reportType, mapper, null);
        }

        public static List<TreeListData> CreateTreeStructure<T>(Dictionary<int, List<SharePointObjectNode>> input, int root, SiteTypeEnum siteType, ReportTypeEnum reportType, IMapper mapper, Dictionary<string, SharePointSiteContentActivity> activities) where T : SiteContentTreeViewModel
        {
            if (!input.ContainsKey(root))
            {
                return new List<TreeListData>();
            }
            // AfterMap runs after each node's AutoMapper mapping, so SiteType is already set when
            // dest goes to GetActions. Sorting then uses the type's enum value, except that
            // OtherFolders is given 100, and ties are broken by name. A node whose type is null
            // and not OtherFolders throws at .Value.
            var children = input[root].Select(ch => mapper.Map<SharePointObjectNode, T>(ch, opt => opt.AfterMap((src, dest) =>
            {
                dest.SiteType = siteType;
                dest.Actions = ActionsHelper.GetActions(dest, reportType);

                if (activities != null)
                {
                    // Activities are keyed by the node's SharePoint GUID as text; a matching
                    // activity is mapped onto the same dest, so it overwrites any fields it maps.
                    var activityKey = src.SPGuid.ToString();
                    if (activities.ContainsKey(activityKey))
                    {
                        SharePointSiteContentActivity activity = activities[activityKey];
                        mapper.Map(activity, dest);
                    }
                }
            }))).OrderBy(c => c.SharePointObjectType == SharePointObjectTypeEnum.OtherFolders ? 100 : (int)c.SharePointObjectType.Value).ThenBy(c=> c.Name).Cast<TreeListData>().ToList();

            foreach (var child in children)
            {
                // Recursion follows DatabaseId, so the map must form a tree: an id that appears
                // among its own descendants would recurse without end.
                child.Children.AddRange(CreateTreeStructure<T>(input, child.DatabaseId, siteType, reportType, mapper, activities));
            }

            return children;
        }
    }
}
