/*
 * Internal column definition, visible only inside this assembly, whose constructor presets
 * FormatType to OrphanedGroupsAndTeamsPolicyVoting.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes
{
    internal class  OrphanedGroupsAndTeamsPolicyVotingColumnDefinition : ColumnDefinition
    {
        public OrphanedGroupsAndTeamsPolicyVotingColumnDefinition()
        {
            FormatType = FormatTypeEnum.OrphanedGroupsAndTeamsPolicyVoting;
        }
    }
}
