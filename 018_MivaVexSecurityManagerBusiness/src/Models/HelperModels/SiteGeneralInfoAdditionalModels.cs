/*
 * Holds the extra columns shown for an archived or deleted site: who did it, as a drillable user,
 * and when. Positions 101 to 104 run in order, so the archived pair sorts ahead of the deleted
 * pair.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Repository;
using System;
using System.Data.Entity;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.HelperModels
{
    public class SiteGeneralInfoArchivedSiteAdditionalModel
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.DetailsView, Position = 101, HasIcon = false)]
        public UserBasicViewModel ArchivedBy { get; set; }

        [DateColumnDefinition(Position = 102)]
        public DateTime? ArchivedOn { get; set; }

    }

    public class SiteGeneralInfoDeletedSiteAdditionalModel
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.DetailsView, Position = 103, HasIcon = false)]
        public UserBasicViewModel DeletedBy { get; set; }

        [DateColumnDefinition(Position = 104)]
        public DateTime? DeletedOn { get; set; }
    }

}
