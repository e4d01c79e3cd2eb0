/*
 * Principal lookups for alerts: the specific mail recipients for each alert id, and the filter
 * principals keyed by principal id. Both start as empty dictionaries rather than null.
 */
using MivaVex.SecurityManager.Base.DTO.Principal;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class AlertPrincipalsDTO
    {
        public Dictionary<int, IEnumerable<PeoplePickerPrincipalDTO>> SpecificMailPrincipalsPerAlert { get; set; } = 
            new Dictionary<int, IEnumerable<PeoplePickerPrincipalDTO>>();
        public Dictionary<int, PeoplePickerPrincipalDTO> FilterPrincipalsByPrincipalId { get; set; } = 
            new Dictionary<int, PeoplePickerPrincipalDTO>();
    }
}
