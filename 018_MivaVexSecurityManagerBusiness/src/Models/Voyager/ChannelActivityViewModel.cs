/*
 * Describes one Teams channel as an activity grid row. It inherits the message and active-user
 * counts, reports ChannelGroup as its entity type, and adds channel privacy plus the team's name
 * and database id.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class ChannelActivityViewModel : TeamsActivityBaseViewModel, IChannelPrivacyFormatter, IChannelLinkFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.ObjectDetail, HeaderText = "Display Name", HasIcon = true, MinWidth = 200)]
        public override string Name { get; set; }
        public override EntityTypeEnum EntityType => EntityTypeEnum.ChannelGroup;

        [TypeScriptIsNullable]
        public ChannelPrivacyEnum? ChannelPrivacy { get; set; }

        /// <summary>
        /// The string "GroupDbId" matches the property below by name only and is not tied to it
        /// through nameof. Renaming that property means changing this string as well.
        /// </summary>
        [DrillToLinkedColumnDefinition("GroupDbId", EntityTypeEnum.MsTeam, LinkTargetTypeEnum.ObjectDetail, HeaderText = "Team", MinWidth = 200, IsGroupable = true, HasIcon = true)]
        public string GroupName { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public int? GroupDbId { get; set; }
    }
}
