/*
 * Report column attribute for orphaned groups and teams vote results; only FormatType differs from
 * the ColumnDefinition defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class OrphanedGroupsAndTeamsVoteResultColumnDefinition : ColumnDefinition
    {
        public OrphanedGroupsAndTeamsVoteResultColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.OrphanedGroupsAndTeamsVoteResult;
        }
    }
}
