/*
 * People picker data for a site's administrators: one primary admin and a list of site
 * administrators.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public class SiteAdminsPeoplePickerDTO
    {
        public PeoplePickerPrincipalDTO PrimaryAdmin{ get; set; }

        public List<PeoplePickerPrincipalDTO> SiteAdministrators { get; set; }
    }
}
