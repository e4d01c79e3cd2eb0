/*
 * Request that names the administrators of one site, given by database id: a single primary admin
 * plus a list of site administrators, all as people-picker principals.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ChangeAdministratorsDTO : BaseActionDTO
    {
        public int SiteDbId { get; set; }
        public PeoplePickerPrincipalDTO PrimaryAdmin { get; set; }
        public List<PeoplePickerPrincipalDTO> SiteAdministrators { get; set; }
    }
}
