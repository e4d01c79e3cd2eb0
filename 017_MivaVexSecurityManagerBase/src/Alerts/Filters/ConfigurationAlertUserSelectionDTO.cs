/*
 * Configuration-side form of the alert user selection: the same selection choice, but with full
 * people-picker principal objects instead of bare Ids, which may be null for the TypeScript
 * client.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts.Filters
{
    [TypeScript]
    public class ConfigurationAlertUserSelectionDTO
    {
        public AlertUserSelectionFilterEnum Selection { get; set; }
        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> SpecificUserPrincipals { get; set; }
    }
}
