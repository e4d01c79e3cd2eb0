/*
 * Alerts configured on one resource, with the same two principal lookups as AlertPrincipalsDTO but
 * nullable and with no defaults, plus a flag for whether email is configured.
 */
using MivaVex.SecurityManager.Base.DTO.Principal;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class ResourceAlertsDTO
    {
        public IEnumerable<AlertInstanceDTO> ConfiguredAlertInstances { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public Dictionary<int, IEnumerable<PeoplePickerPrincipalDTO>> SpecificMailPrincipalsPerAlert { get; set; }
        [TypeScriptGenerationAttribute.TypeScriptIsNullable]
        public Dictionary<int, PeoplePickerPrincipalDTO> FilterPrincipalsByPrincipalId { get; set; }
        public bool IsEmailConfigured { get; set; }
    }
}
