/*
 * Holds one flat-tree row of the privileged-access listing: a principal, the object where it holds
 * a role, and the role itself. SignInStatus turns the nullable SignInEnabled into text for user
 * rows. The export positions put Name at 1, Role at 2, SiteName at 3 and Url at 4, while
 * RelativeUrl serves as the on-screen URL column at position 2.
 */
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    [TypeScript]
    public class UserWithPrivilegedAccessViewModel : BaseSpObjectFlatTreeNode, IUserIconFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.BlankPage, ExportHeaderText = "Name", MinWidth = 200, ExportPosition = 1)]
        public override string Name { get; set; }

        [ColumnDefinition(ExportPosition = 4, HeaderText = "URL", ExportDisplayValue = ExportValueTypeEnum.Text, IsVisibleByDefault = false, IsAvailableOnReport = false)]
        public override string Url { get; set; }

        [EmailColumnDefinition(IsVisibleByDefault = false)]
        public string Email { get; set; }

        [BoolColumnDefinition(IsVisibleByDefault = false)]
        public bool IsExternalUser { get; set; }

        /// <summary>
        /// The link column refers to Url by the string "Url". Url itself is not available on the
        /// report, so this derived column stands in for it on screen.
        /// </summary>
        [ExternalLinkColumnDefinition("Url",
            IsPrintable = false, HeaderText = "URL", Position = 2, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "Sign-in Status", IsVisibleByDefault = true)]
        public string SignInStatus
        {
            get
            {
                // Only user rows show a status. Groups and other entity types always get "".
                if (EntityType == EntityTypeEnum.User)
                {
                    // An unknown sign-in state shows as blank, not as Allowed or Blocked.
                    if (!SignInEnabled.HasValue)
                    {
                        return "";
                    }
                    // False maps to "Blocked" and true maps to "Allowed".
                    return (!SignInEnabled.Value ? "Blocked" : "Allowed");
                }
                return "";
            }
        }

        [ColumnDefinition(HeaderText = "Role", Position = 3, ExportPosition = 2)]
        public string Role { get; set; }

        [TypeScriptIsNullable]
        public int? SiteCollectionId { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }

        /// <summary>
        /// Appears only in printable reports, at position -10 for printing and export position 3,
        /// between Role and Url.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = -10, HeaderText = "Site Name", ExportPosition = 3)]
        public string SiteName { get; set; }

        [TypeScriptIsNullable]
        [ColumnChooserColumnDefinition(HeaderText = "Privacy")]
        public string Privacy { get; set; }
    }
}
