using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    /// <summary>
    /// A distinct type that the TypeScript generator and the ManagerTo list can refer to; as a
    /// group member it carries the members nested under it.
    /// </summary>
    [TypeScript]
    public class UserBasicViewModel : BaseUserViewModel
    {
        public List<UserBasicViewModel> InnerUsers { get; set; }
    }
}
