using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels {

    /// <summary>
    /// ViewModel class for general info for a Microsoft SharePoint Classic site.
    /// Derived from SiteGeneralInfoViewModel
    /// </summary>
    public class ClassicSiteGeneralInfoViewModel : SiteGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the user which is the primary admin for this site
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, Position = 1, HasIcon = false)]
        public UserBasicViewModel PrimaryAdmin { get; set; }

        /// <summary>
        /// Gets or sets a list of the administrators users for this site
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, Position = 2, HasIcon = false)]
        public List<UserBasicViewModel> Admins { get; set; }

        /// <summary>
        /// Gets or sets the email address of the primary admin of this site
        /// </summary>
        public string OwnerEmail { get; set; }

        /// <summary>
        /// Gets or sets the number of administrators of this site other than the primary admin
        /// </summary>
        public int AdminCount { get; set; }
    }
}
