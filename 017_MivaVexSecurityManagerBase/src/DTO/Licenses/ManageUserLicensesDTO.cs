using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.DTO.Licenses
{
    /// <summary>
    /// Batch of user licence changes applied in one operation.
    /// </summary>
    [TypeScript]
    public class ManageUserLicensesDTO : BaseActionDTO
    {
        /// <summary>
        /// List of users and licenses that should be applied from this operation
        /// </summary>
        public IEnumerable<UserLicenseToManageDTO> UsersLicensesList { get; set; }
    }
}
