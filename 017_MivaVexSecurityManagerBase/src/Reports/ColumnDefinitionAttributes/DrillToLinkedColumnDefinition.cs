/*
 * Link column attribute for a related entity, built in one of two ways: with a fixed entity type
 * given up front, or with the name of a data member that supplies it.
 */
using System;
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class DrillToLinkedColumnDefinition : AbstractTargetColumnDefinition
    {
        public DrillToLinkedColumnDefinition(string idFieldName, EntityTypeEnum entityType, LinkTargetTypeEnum linkTargetType = LinkTargetTypeEnum.CurrentTab) : base()
        {
            this.FormatType = FormatTypeEnum.DrillToLinkedLink;
            this.DrillToLinkedType = entityType;
            this.DataField = idFieldName;
            this.targetType = linkTargetType;
        }

        public DrillToLinkedColumnDefinition(string nameOfDataMember, string nameOfEntityMember, LinkTargetTypeEnum target = LinkTargetTypeEnum.CurrentTab) : base()
        {
            this.FormatType = FormatTypeEnum.DrillToLinkedLink;
            // The member name passes through FirstCharToLower, while DataField keeps the name as
            // given. This form leaves DrillToLinkedType at its default. Neither constructor sets
            // Position, so it stays at the base value of 100.
            this.DrillToLinkedTypeDataField = nameOfEntityMember.FirstCharToLower(); ;
            this.DataField = nameOfDataMember;
            this.targetType = target;
        }
    }
}
