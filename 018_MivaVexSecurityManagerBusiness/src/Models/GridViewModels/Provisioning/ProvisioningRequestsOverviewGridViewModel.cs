/*
 * A grid row for provisioning requests. It holds the request name, status, template, requester,
 * recipients and dates, along with the fields read by the resource-type, user-icon and status
 * formatters. EntityType is fixed to Provisioning for every row. Several properties carry no
 * column attribute and exist only as link targets or formatter input: ResourceType, ErrorMessage,
 * RequestedById and the user-icon flags. Unlike most sibling rows, this class has no TypeScript
 * attribute.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Tasks.WorkspaceProvisioning;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Provisioning
{
    public class ProvisioningRequestsOverviewGridViewModel : GridRowData, IResourceTypeFormatter, IUserIconFormatter, IStatusFormatter
    {
        public override EntityTypeEnum EntityType => EntityTypeEnum.Provisioning;
        /// <summary>
        /// Read by IResourceTypeFormatter and not shown as its own column.
        /// </summary>
        public ResourceTypeEnum ResourceType { get; set; }
        
        [IconOnlyColumnDefinition(HeaderText = "Request Name", Width = 250, MinWidth = 250)]
        public override string Name { get; set; }

        [StatusColumnDefinition(Width = 150, MinWidth = 150)]
        public string Status { get; set; }

        /// <summary>
        /// Has no column attribute, so it is carried with the row without being displayed as a
        /// column.
        /// </summary>
        public string ErrorMessage { get; set; }

        [ColumnDefinition(Width = 200, MinWidth = 200)]
        public string Template { get; set; }

        [DateColumnDefinition(MinWidth = 150, Width = 150)]
        public DateTime RequestedDate { get; set; }

        /// <summary>
        /// Link target for the RequestedBy column.
        /// </summary>
        public int RequestedById { get; set; }

        [DrillToLinkedColumnDefinition(nameof(RequestedById), EntityTypeEnum.User)]
        public string RequestedBy { get; set; }

        /// <summary>
        /// A list column with a custom tooltip, where each recipient can be drilled into.
        /// </summary>
        [UsersListColumnDefinition(IsListColumn = true, HasListCustomTooltip = true, IsDrillable = true)]
        public IEnumerable<BaseUserViewModel> SentTo { get; set; }

        /// <summary>
        /// Nullable, unlike RequestedDate, so a row can have no resolution date.
        /// </summary>
        [DateColumnDefinition(MinWidth = 150, Width = 150)]
        public DateTime? ResolvedOn { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        public bool? SignInEnabled { get; set; }

        public bool? IsDeleted { get; set; }

        /// <summary>
        /// Unlike the policy rows, this has a setter and no TypeScriptIsNullable marker.
        /// </summary>
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
    }
}
