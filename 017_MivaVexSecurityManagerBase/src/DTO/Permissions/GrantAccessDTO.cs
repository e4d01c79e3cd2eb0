using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Permissions
{
    /// <summary>
    /// A request to give principals access to a SharePoint object, either through the chosen
    /// SharePoint groups or directly with the chosen roles. JobType, when set, names the job the
    /// progress is reported under.
    /// </summary>
    [TypeScript]
    public class GrantAccessDTO : BaseActionDTO
    {
        public int SpObjectId { get; set; }
        public GrantAccessTypeEnum GrantType { get; set; }
        public List<PeoplePickerPrincipalDTO> SelectedPrincipals { get; set; }
        [TypeScriptIsNullable]
        public List<int> SelectedRolesIds { get; set; }
        [TypeScriptIsNullable]
        public List<int> SelectedSpGroupsPrincipalIds { get; set; }
        [TypeScriptIsNullable]
        public ProgressJobTypeEnum? JobType { get; set; }
    }
}
