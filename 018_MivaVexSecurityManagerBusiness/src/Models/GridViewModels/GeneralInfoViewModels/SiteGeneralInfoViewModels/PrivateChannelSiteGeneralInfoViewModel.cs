using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general info for Microsoft SharePoint private channel resource
    /// </summary>
    public class PrivateChannelSiteGeneralInfoViewModel : SiteGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the user which is the primary admin for this Microsoft Teams private channel
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, Position = 1, HasIcon = false)]
        public UserBasicViewModel PrimaryAdmin { get; set; }

        /// <summary>
        /// Gets or sets the private channel related to this site
        /// </summary>
        [DrillColumnDefinition(linkTargetType: LinkTargetTypeEnum.Dialog, Position = 2, HasIcon = false)]
        public PrivateChannelGeneralInfoViewModel RelatedChannel { get; set; }
    }
}
