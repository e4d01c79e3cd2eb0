using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general information for an Microsoft SharePoint Web resource
    /// </summary>
    public class WebGeneralInfoViewModel : BaseSharePointObjectGeneralInfoViewModel {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebGeneralInfoViewModel"/> class
        /// </summary>
        public WebGeneralInfoViewModel() {
        }
    }
}
