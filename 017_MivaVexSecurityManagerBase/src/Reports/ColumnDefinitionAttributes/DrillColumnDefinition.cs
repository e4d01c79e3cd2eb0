/*
 * Drill-link column attribute placed first, at Position 1, that reads its link id from DatabaseId
 * unless another member name is given.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class DrillColumnDefinition : AbstractTargetColumnDefinition
    {
        public DrillColumnDefinition(LinkTargetTypeEnum linkTargetType = LinkTargetTypeEnum.CurrentTab) : base()
        {
            this.Position = 1;
            this.FormatType = FormatTypeEnum.DrillLink;
            this.DataField = "DatabaseId";
            this.targetType = linkTargetType;
        }

        /// <summary>
        /// Runs the parameterless constructor first for position and format, then replaces the data
        /// field and target. For example, ("SiteId") links by SiteId in the current tab.
        /// </summary>
        public DrillColumnDefinition(string nameOfDataMember, LinkTargetTypeEnum target = LinkTargetTypeEnum.CurrentTab) : this()
        {
            this.DataField = nameOfDataMember;
            this.targetType = target;
        }
    }
}
