using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    /// <summary>
    /// Adds nothing to BaseUserViewModel; it exists as a distinct type that the TypeScript
    /// generator and the ManagerTo list can refer to.
    /// </summary>
    [TypeScript]
    public class UserBasicViewModel : BaseUserViewModel
    {
    }
}
