/*
 * A permissions-review row for one SharePoint object in a user-access tree. It overrides the name
 * column and flattens the Details chain into a single readable path for the details column.
 * Details starts empty, so DetailsText is an empty string until entries are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks
{
    [TypeScript]
    public class PermissionsReviewUserAccessSharePointObjectViewModel : UserAccessSharePointObjectViewModel
    {
        [IconOnlyColumnDefinition(Position = 1, ExportHeaderText = "SharePoint Object", MinWidth = 200)]
        public override string Name { get; set; }

        [UserAccessDetailsIconOnlyColumnDefinition(Position = 5, HeaderText = "Details", MinWidth = 200, Tooltip = "Shows where the user got the permission from.", 
                                                   PrintableFormatType = ExportFormatTypeEnum.Detailed)]
        public override string DetailsText
        {
            // Joins the Details names with " > ". For example, entries named "Site" and "Members"
            // give "Site > Members". A null or empty list yields "".
            get { return Details?.Any() == true ? string.Join(" > ", Details.Select(x => x.Name)) : ""; }
        }

        /// <summary>
        /// Starts as an empty list, so DetailsText returns "" on a new row.
        /// </summary>
        public override List<DetailsComplex> Details { get; set; } = new List<DetailsComplex>();
    }
}
