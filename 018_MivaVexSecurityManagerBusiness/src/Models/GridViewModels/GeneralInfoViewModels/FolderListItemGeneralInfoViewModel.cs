namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general information about a folder in an Microsoft SharePoint list
    /// </summary>
    public class FolderListItemGeneralInfoViewModel : ListItemGeneralInfoViewModel {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderListItemGeneralInfoViewModel"/> class
        /// </summary>
        public FolderListItemGeneralInfoViewModel() {
        }
    }
}
