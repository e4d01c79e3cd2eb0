/*
 * Carries an audit user selection as a selection type together with specific people given as
 * people-picker principals, and is marked for TypeScript generation.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Filters.DTOs
{
    [TypeScript]
    public class AuditUserSelectionFilterDTO
    {
        public UserSelectionWithSpecificFilterEnum SelectionType { get; set; }
        /// <summary>
        /// Not marked nullable, unlike the optional lists in the other filter DTOs.
        /// </summary>
        public List<PeoplePickerPrincipalDTO> SpecificPeople { get; set; }
    }
}
