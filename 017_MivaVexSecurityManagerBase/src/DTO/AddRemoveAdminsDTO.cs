/*
 * Request that adds or removes site administrators for the listed site ids and people-picker
 * principals; IsRemoveAction chooses which, and BaseActionDTO is inherited.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class AddRemoveAdminsDTO : BaseActionDTO
    {
        public List<int> Sites { get; set; }
        public List<PeoplePickerPrincipalDTO> Principals { get; set; }
        public bool IsRemoveAction { get; set; }
    }
}
