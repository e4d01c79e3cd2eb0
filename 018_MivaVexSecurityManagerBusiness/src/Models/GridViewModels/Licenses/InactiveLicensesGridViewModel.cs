/*
 * Describes one row of a grid of users holding inactive licenses, with column attributes setting
 * headers, widths and default visibility. Two text columns are computed from the nullable flags on
 * every read: UserState from IsDeleted and SignInEnabled, and SignInStatus from SignInEnabled
 * alone. UserId and ManagerId are the keys that the User and Manager drill links name.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses
{
    [TypeScript]
    public class InactiveLicensesGridViewModel : GridRowData,
       IUserIconFormatter
    {
        #region PROPERTIES

        /// <summary>
        /// The User column is Position 1 with GroupIndex 0 and drills to the principal identified
        /// by UserId.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(UserId), EntityTypeEnum.Principal,
                       LinkTargetTypeEnum.Drilldown, HeaderText = "User", MinWidth = 200, Position = 1, GroupIndex=0)]
        public override string Name { get; set; }

        [ColumnDefinition(HeaderText = "License", MinWidth = 200)]
        public string LicenseTitle { get; set; }

        [EmailColumnDefinition(IsVisibleByDefault = false, HeaderText = "E-mail", MinWidth = 200)]
        public string Email { get; set; }

        [ColumnChooserColumnDefinition(MinWidth = 100)]
        public string LicenseStatus { get; set; }

        /// <summary>
        /// Users with no LastLoggedIn value show the EmptyValueText "N/A".
        /// </summary>
        [TypeScriptIsNullable]
        [DateColumnDefinition(EmptyValueText = "N/A", MinWidth = 150, Width = 170)]
        public DateTime? LastLoggedIn { get; set; }

        [ColumnDefinition(MinWidth = 120, Width = 170)]
        public string UserState { get {
                return getUserStateDescription();
            } }
         
        [ColumnChooserColumnDefinition(MinWidth = 150, Width=200)]
        public string Country { get; set; }

        [ColumnDefinition(MinWidth = 150, Width = 200)]
        public string Department { get; set; }

        public Guid SkuId { get; set; }

        [TypeScriptIsNullable]
        public int? ManagerId { get; set; }

        [DrillToLinkedColumnDefinition(nameof(ManagerId), EntityTypeEnum.Principal,
                       LinkTargetTypeEnum.Drilldown, HasIcon = false, MinWidth = 150, Width = 200)]
        public string Manager { get; set; }

        public int UserId { get; set; }

        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 100)]
        public bool IsExternalUser { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "Sign-in Status", Width = 120, MinWidth = 120)]
        public string SignInStatus { get
            {
                // Three-way mapping. An unknown sign-in state (null) stays blank instead of being
                // reported as allowed or blocked.
                if (!SignInEnabled.HasValue) return "";
                return SignInEnabled.Value ? "Allowed" : "Blocked";
            }
        }

        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 100)]
        public bool? IsDeleted { get;  set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; }

        public PrincipalTypeEnum PrincipalType { get; set; }

        public Guid UserGuid { get; set; }
        #endregion


        /// <summary>
        /// Checks run in priority order, so deletion wins over sign-in state: IsDeleted = true
        /// together with SignInEnabled = false yields "Deleted". Null flags match neither test, so
        /// a user with both flags null falls through to "Inactive".
        /// </summary>
        private string getUserStateDescription()
        {
            if (IsDeleted == true) return "Deleted";
            if(SignInEnabled == false) return "Disabled Sign-in";
            
            
            return "Inactive";
        }
    }
}
