/*
 * Export row for group access, built on UserAccessSharePointObjectViewModel. It relabels and
 * repositions the inherited PermissionRoles column as Access, adds group name and type columns,
 * and drops Username from JSON. SiteTypeLabel is derived from the overridden SiteType.
 */
using System;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    public class GroupAccessExportViewModel : UserAccessSharePointObjectViewModel
    {
        /// <summary>
        /// CSV-only and placed at position -10, before the other columns; headed "Name".
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Csv, Position = -10, HeaderText = "Name")]
        public string GroupDisplayName { get; set; }

        [ColumnDefinition(HeaderText = "Access", Position = 3, MinWidth = 190, Width = 190)]
        public override string PermissionRoles { get; set; }

        [ColumnDefinition(HeaderText = "Group Type", Position = 2, MinWidth = 200, Width = 200)]
        public string GroupTypeDisplayName { get; set; }


        /// <summary>
        /// Overridden only to add JsonIgnore, so Newtonsoft serialization leaves it out of this
        /// export's JSON.
        /// </summary>
        [JsonIgnore]
        public override string Username { get; set; }

        /// <summary>
        /// Group Type.
        /// </summary>
        public override SiteTypeEnum SiteType { get; set; }

        /// <summary>
        /// Read-only description of SiteType; hidden by default.
        /// </summary>
        [ColumnDefinition(HeaderText = "Site Type", MinWidth = 200, IsVisibleByDefault = false)]
        public string SiteTypeLabel => SiteType.GetDescription();
    }
}
