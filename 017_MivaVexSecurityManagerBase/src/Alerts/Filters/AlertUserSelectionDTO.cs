/*
 * Carries an alert's user selection choice and the principal Ids of specific users; the TypeScript
 * client may see the Id list as null.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts.Filters
{
    [TypeScript]
    public class AlertUserSelectionDTO
    {
        public AlertUserSelectionFilterEnum Selection { get; set; }
        [TypeScriptIsNullable]
        public List<int> SpecificUserPrincipalIds { get; set; }
    }
}
