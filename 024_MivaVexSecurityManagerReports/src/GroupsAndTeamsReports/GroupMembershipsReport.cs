/*
 * Shapes flat group membership rows into a two-level tree for display in a tree control.
 * mapRepositoryDataToViewModel groups the rows by GroupId, maps each row to a child node, then
 * creates one parent node per group holding those children. All parents hang under a single
 * unnamed root node.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.GroupMemberships, "Group Memberships", "$Resources:Business,Reports.ReportDescription.GroupMemberships", ReportTagEnum.Group, ReportTagEnum.User)]
    public class GroupMembershipsReport : MembershipReportBase<GroupMembershipsTreeViewModel,GroupMembershipsTreeViewModel>
    {
        public GroupMembershipsReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) : base(tenantRepository, unifiedGroupsRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Tree;
            registerFilter(BuiltinFilters.GroupsFilter);
        }

        /// <summary>
        /// An empty input yields a root with no children.
        /// </summary>
        protected override GroupMembershipsTreeViewModel mapRepositoryDataToViewModel(IEnumerable<UnifiedGroupMembershipInfo> repositoryData)
        {
            var rootNode = new GroupMembershipsTreeViewModel();

            var rootGroupsNode = new List<GroupMembershipsTreeViewModel>();

            // Rows are keyed by GroupId. Each list is created only just before its first row is
            // added, so every list holds at least one entry.
            var groupMemberships = new Dictionary<int,List<GroupMembershipsTreeViewModel>>();

            foreach (var unifiedGroupMembershipInfo in repositoryData)
            {
                if (!groupMemberships.ContainsKey(unifiedGroupMembershipInfo.GroupId))
                {
                    groupMemberships.Add(unifiedGroupMembershipInfo.GroupId,new List<GroupMembershipsTreeViewModel>());
                }

                // Actions are computed in AfterMap so that ActionsHelper sees the fully mapped
                // child, including the fields it may inspect.
                groupMemberships[unifiedGroupMembershipInfo.GroupId].Add(_mapper.Map<UnifiedGroupMembershipInfo, GroupMembershipsTreeViewModel>(unifiedGroupMembershipInfo,
                    opt => opt.AfterMap((src, dest) => { dest.Actions = ActionsHelper.GetActions(dest, ReportType);
                    })));
            }

            foreach (var groupMembership in groupMemberships.Keys)
            {
                // The group node has no row of its own, so its name and site type come from the
                // group's first membership. For example, three rows with GroupId 7 give one node
                // with DatabaseId 7 named after the first of them. First() cannot throw because
                // each list is non-empty.
                var rowData = new GroupMembershipsTreeViewModel()
                {
                    DatabaseId = groupMembership,
                    Name = groupMemberships[groupMembership].First().GroupName,
                    EntityType = EntityTypeEnum.Group,
                    SiteType = groupMemberships[groupMembership].First().SiteType,
                };
                // The group node gets actions for its own group entity, separate from those of its
                // member rows.
                rowData.Actions = ActionsHelper.GetActions(rowData, ReportType);

                rowData.Children.AddRange(groupMemberships[groupMembership]);

                rootGroupsNode.Add(rowData);
            }

            rootNode.Children.AddRange(rootGroupsNode);
            
            return rootNode;
        }
    }
}
