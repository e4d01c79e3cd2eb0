/*
 * Describes one row of a collaborator-details grid whose entity type is fixed to Group. It holds
 * the access roles text shown as an icon-only column, the GivenThrough text and a flag named
 * IsOnlySiteAdmin.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.ManageAccess
{
    public class PointCollaboratorsDetailsGridViewModel : GridRowData, ISiteIconFormatter
    {
        #region PROPERTIES

        public override EntityTypeEnum EntityType
        {
            get { return EntityTypeEnum.Group; }
        }

        public SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Shown as icons only, with MinWidth and Width both set to 190 so the column keeps a fixed
        /// width.
        /// </summary>
        [IconOnlyColumnDefinition(HeaderText = "Access", MinWidth = 190, Width = 190)]
        public string PermissionRoles { get; set; }

        /// <summary>
        /// Virtual, so a derived row can override this column's value.
        /// </summary>
        [ColumnDefinition(MinWidth = 200)]
        public virtual string GivenThrough { get; set; }

        public bool IsOnlySiteAdmin { get; set; }

        #endregion
    }
}
