/*
 * Produces group member rows. MembershipReportBase receives the repositories and mapper, and this
 * class only supplies the mapping from repository membership info to view models. During that
 * mapping, each row's actions are chosen by whether its role includes the owner flag.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.UnifiedGroupMembership, "Members", "$Resources:Business,Reports.ReportDescription.GroupsReportsUnifiedGroupMembershipReport", ReportExportName = "Group Members")]
    public class UnifiedGroupMembershipReport : MembershipReportBase<UnifiedGroupMembershipViewModel, IEnumerable<UnifiedGroupMembershipViewModel>>
    {
        public UnifiedGroupMembershipReport(ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper) : base(tenantRepository, unifiedGroupsRepository, mapper)
        {
        }

        protected override IEnumerable<UnifiedGroupMembershipViewModel> mapRepositoryDataToViewModel(IEnumerable<UnifiedGroupMembershipInfo> repositoryData)
        {
            // The AfterMap cast assumes the mapper builds a List for the IEnumerable destination;
            // any other collection type would throw InvalidCastException.
            return _mapper.Map<IEnumerable<UnifiedGroupMembershipViewModel>>(repositoryData,
                opt => opt.AfterMap((src, dest) =>
                {
                    ((List<UnifiedGroupMembershipViewModel>)dest).ForEach(group =>
                    {
                        // HasFlag is true whenever the Owner bit is set, even when other role bits
                        // are also set, so such a row gets the owner action set. GetActions
                        // receives only that boolean and the report type, not the row.
                        group.Actions = ActionsHelper.GetActions(group.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner), ReportType);
                    });
                }));
        }
    }
}
