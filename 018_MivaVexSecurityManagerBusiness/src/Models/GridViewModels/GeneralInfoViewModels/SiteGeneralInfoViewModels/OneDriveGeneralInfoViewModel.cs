using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels {

    /// <summary>
    /// ViewModel class for general information about a users personal OneDrive Site.
    /// Derived from SiteGeneralInfoViewModel
    /// </summary>
    public class OneDriveGeneralInfoViewModel : SiteGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the user which owns this personal OneDrive Site
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, Position = 1, HasIcon = false)]
        public UserBasicViewModel Owner { get; set; }

        /// <summary>
        /// Gets or sets the email address for the user which owns this personal OneDrive Site
        /// </summary>
        [EmailColumnDefinition(Position = 2)]
        public string Email { get; set; }
    }
}
