using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general information about an item in an Microsoft SharePoint list
    /// </summary>
    public class ListItemGeneralInfoViewModel : BaseSharePointObjectGeneralInfoViewModel {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListItemGeneralInfoViewModel"/> class
        /// </summary>
        public ListItemGeneralInfoViewModel() {
        }
    }
}
