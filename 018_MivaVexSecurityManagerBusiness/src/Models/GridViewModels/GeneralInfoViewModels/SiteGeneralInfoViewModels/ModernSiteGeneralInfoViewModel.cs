using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels {

    /// <summary>
    /// Class to represent general information about a modern GROUP site.
    /// Derived from SiteGeneralInfoViewModel
    /// </summary>
    public class ModernSiteGeneralInfoViewModel : SiteGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the Name of the group in AD/Azure AD which is connected to this site if the site has group.
        /// </summary>
        [DrillToLinkedColumnDefinition("DatabaseId", EntityTypeEnum.Group, LinkTargetTypeEnum.Dialog, HasIcon = false, Position = 1)]
        public string ConnectedGroup { get; set; }

        /// <summary>
        /// Gets or sets the email address set on this site
        /// </summary>
        [EmailColumnDefinition(Position = 2)]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a list of group owners set on this site
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, HeaderText = "Owners", Position = 3, HasIcon = false)]
        public List<UserBasicViewModel> GroupOwners { get; set; }
    }
}
