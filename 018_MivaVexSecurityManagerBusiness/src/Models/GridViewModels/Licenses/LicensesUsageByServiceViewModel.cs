/*
 * Describes one row of the license usage grid, pairing a service with a user. Name holds the
 * service, and GroupIndex 0 groups rows by it. The User and Manager columns link through UserId
 * and ManagerId named by string, so each name must travel with its id. SignInStatus is derived
 * from SignInEnabled. The class implements the user icon formatter contract, but
 * ArtificialGroupType is always null.
 */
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
	public class LicensesUsageByServiceViewModel : GridRowData, IUserIconFormatter
	{
        /// <summary>
        /// GroupIndex = 0 makes the service the first grouping level, so rows gather under each
        /// service name.
        /// </summary>
        [ColumnDefinition(HeaderText = "Service", MinWidth = 200, Position = 1, GroupIndex = 0)]
        public override string Name { get; set; }

        /// <summary>
        /// Also at Position 1, alongside Name. Clicking opens the user dialog for UserId.
        /// </summary>
        [DrillToLinkedColumnDefinition("UserId", EntityTypeEnum.User, LinkTargetTypeEnum.Dialog, HeaderText = "User" , MinWidth = 200, Position = 1)]
        public string UserDisplayName { get; set; }

        [EmailColumnDefinition(IsVisibleByDefault = false, MinWidth = 200, Width = 300, HeaderText = "E-mail")]
        public string Email { get; set; }

        /// <summary>
        /// Typed as text, so the grid shows and sorts whatever string the loader supplies rather
        /// than a number.
        /// </summary>
        [ColumnDefinition(HeaderText = "Days Since Last Usage", MinWidth = 120, Width = 250)]
        public string ServiceUnusedForNumberOfDays { get; set; }

        [BoolColumnDefinition(HeaderText = "Service License Assigned", MinWidth = 120, Width = 170, IsVisibleByDefault = false)]
        public bool IsServiceLicenseAssigned { get; set; }
        
        /// <summary>
        /// A null date shows "N/A" instead of an empty cell.
        /// </summary>
        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Last Activity Date", MinWidth = 120, Width = 250, DateOnly = true, EmptyValueText = "N/A")]
        public DateTime? ServiceLastActivityDate { get; set; }

        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Assigned Date", MinWidth = 120, Width = 250, DateOnly = true)]
        public DateTime? ServiceLicenseAssignDate { get; set; }

        [ColumnChooserColumnDefinition(EmptyValueText = "N/A", MinWidth = 150, Width = 200)]
        public string Department { get; set; }
        
        [ColumnChooserColumnDefinition(EmptyValueText = "N/A", MinWidth = 150, Width = 200)]
        public string Country { get; set; }
        
        [TypeScriptIsNullable]
        public int? ManagerId { get; set; }

		/// <summary>
		/// Links to the user with ManagerId. When ManagerId is null there is no user id to open.
		/// </summary>
		[DrillToLinkedColumnDefinition("ManagerId", EntityTypeEnum.User, LinkTargetTypeEnum.Dialog, HasIcon = false, MinWidth = 150, Width = 200, IsVisibleByDefault = false)]
		public string Manager { get; set; }
		
        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Last Refreshed", MinWidth = 120, Width = 170, DateOnly = true, IsVisibleByDefault = false)]
        public DateTime? DataRefreshByMicrosoftDate { get; set; }

		/// <summary>
		/// Not nullable, so every row must carry the user the UserDisplayName link opens.
		/// </summary>
		public int UserId { get; set; }

		[BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 100)]
		public bool IsExternalUser { get; set; }

		/// <summary>
		/// Null SignInEnabled gives "", false gives "Blocked", and true gives "Allowed".
		/// </summary>
		[ColumnChooserColumnDefinition(HeaderText = "Sign-in Status", Width = 120, MinWidth = 120)]
		public string SignInStatus
		{
			get
			{
				if (!this.SignInEnabled.HasValue)
				{
					return "";
				}
				else if (!this.SignInEnabled.Value)
				{
					return "Blocked";
				}
				else
				{
					return "Allowed";
				}
			}
		}
		
		[TypeScriptIsNullable]
		public bool? SignInEnabled { get; set; }

		[TypeScriptIsNullable]
		[BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 100)]
		public bool? IsDeleted { get; set; }
		
		/// <summary>
		/// Get-only and always null, so no row reports an artificial group type to the icon
		/// formatter.
		/// </summary>
		[TypeScriptIsNullable]
		public ArtificialGroupTypeEnum? ArtificialGroupType
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Settable here, so the loader chooses the principal type per row.
		/// </summary>
		public PrincipalTypeEnum PrincipalType { get; set; }
    }
}
