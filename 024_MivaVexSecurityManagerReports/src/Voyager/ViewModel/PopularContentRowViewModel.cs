/*
 * Row of the popular content report. The name and site columns both drill into a view. The name
 * column uses this row's DatabaseId as the object id, and the site column uses SiteId.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel;

[TypeScript]
public class PopularContentRowViewModel : BaseSpObjectFlatTreeNode
{
    [DrillToLinkedColumnDefinition(idFieldName: "DatabaseId", EntityTypeEnum.Object, LinkTargetTypeEnum.SelectView, Position = 1, HeaderText = "Name", MinWidth = 200)]
    public string DisplayName { get; set; }

    [DrillToLinkedColumnDefinition(idFieldName: "SiteId", EntityTypeEnum.Site, LinkTargetTypeEnum.SelectView, Position = 2, HeaderText = "Site Name", MinWidth = 200)]
    public string SiteName { get; set; }

    /// <summary>
    /// Id and Type carry no column attribute, so unlike the attributed properties they get no
    /// column of their own.
    /// </summary>
    public string Id { get; set; }

    [ColumnDefinition(MinWidth = 150, Width = 200)]
    public int HitCount { get; set; }

    [ColumnDefinition(MinWidth = 200, Width = 200)]
    public int UniqueVisitorsCount { get; set; }

    public string Type { get; set; }
    /// <summary>
    /// Name always mirrors DisplayName, so setting DisplayName is enough for the base tree node.
    /// </summary>
    public override string Name => DisplayName;
    public override EntityTypeEnum EntityType => EntityTypeEnum.Object;
    public int SiteId { get; set; }
}
