using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.DTO.Permissions
{
    /// <summary>
    /// Copies, or when ShouldTransferPermissions is true transfers, the permissions of PrincipalId
    /// to each principal in CopyToPrincipals.
    /// </summary>
    [TypeScript]
    public class CopyPermissionsDTO : BaseActionDTO
    {
        #region Properties

        /// <summary>
        /// Principal Id that we will copy permissions from
        /// </summary>
        public int PrincipalId { get; set; }

        /// <summary>
        /// List of principals that will have the new permissions added
        /// </summary>
        public List<PeoplePickerPrincipalDTO> CopyToPrincipals { get; set; }

        /// <summary>
        /// If permissions need to be copied or transfered
        /// </summary>
        public bool ShouldTransferPermissions { get; set; }

        #endregion
    }
}
