/*
 * Grid row for one team. It inherits message and active-user counts, shows the name as a drill
 * column, reports MsTeam as its entity type, and adds a site type and a privacy string.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsActivityViewModel : TeamsActivityBaseViewModel, ISiteIconFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.ObjectDetail, MinWidth = 220, HasIcon = true)]
        public override string Name { get; set; }
        public override EntityTypeEnum EntityType => EntityTypeEnum.MsTeam;
        public SiteTypeEnum SiteType { get; set; }
        [ColumnDefinition]
        public string Privacy { get; set; }
    }
}
