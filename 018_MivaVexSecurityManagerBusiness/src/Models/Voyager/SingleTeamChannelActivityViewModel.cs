/*
 * A grid row for a team channel, with its name as a drill column, the group's database id,
 * optional privacy, and message and active-user counts. The entity type is fixed by a read-only
 * override.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleTeamChannelActivityViewModel : GridRowData
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.ObjectDetail, HasIcon = true, HeaderText = "Display Name", MinWidth = 200)]
        public override string Name { get; set; }

        public int? GroupDbId { get; set; }
        /// <summary>
        /// This is expression-bodied with no setter, so every instance reports ChannelGroup.
        /// </summary>
        public override EntityTypeEnum EntityType => EntityTypeEnum.ChannelGroup;

        [TypeScriptIsNullable]
        public ChannelPrivacyEnum? ChannelPrivacy { get; set; }
        [ColumnDefinition(HeaderText = "Messages")]
        public int TotalMessages { get; set; }
        [ColumnDefinition(HeaderText = "Active Users")]
        public int ActiveUsers { get; set; }
    }
}
