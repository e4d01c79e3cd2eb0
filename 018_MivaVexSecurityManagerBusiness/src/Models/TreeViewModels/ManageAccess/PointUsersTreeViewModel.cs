/*
 * Describes a user row in the access tree, with email, last login to MivaVex Point, and the
 * principal flags that sit alongside IUserIconFormatter. EntityType is fixed to User for every
 * row. GivenThrough is kept out of JSON but still exported as an Excel-only column at position 2.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using Newtonsoft.Json;
using System;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess
{
    [TypeScript.TypeScript]
    public class PointUsersTreeViewModel : TreeListData, IUserIconFormatter
    {

        [EmailColumnDefinition]
        public string Email { get; set; }

        /// <summary>
        /// Nullable so a user with no recorded login can leave the date empty.
        /// </summary>
        [TypeScript.TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Last Login to MivaVex Point")]
        public DateTime? LastLoginToPoint { get; set; }

        public override EntityTypeEnum EntityType => EntityTypeEnum.User;

        public PrincipalTypeEnum PrincipalType { get; set; }

        public bool IsExternalUser { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = 2)]
        public string GivenThrough { get; set; }
    }
}
