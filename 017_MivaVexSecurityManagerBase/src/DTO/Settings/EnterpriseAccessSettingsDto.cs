/*
 * Extends AccessSettingsBase with collaborator settings (an enable flag, a count and three
 * permission flags) and Exchange admin settings, which follow the base class pattern of a flag, a
 * count and direct principals.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class EnterpriseAccessSettingsDto : AccessSettingsBase
    {
        public bool IsPointCollaboratorsEnabled { get; set; }
        public int PointCollaboratorsCount { get; set; }
        public bool IsPointCollaboratorsReadOnly { get; set; }
        public bool IsPointCollaboratorsAllowFullControl { get; set; }
        public bool IsPointCollaboratorsAllowLicenseReports { get; set; }

        public bool IsPointExchangeAdminEnabled { get; set; }
        /// <summary>
        /// Like the counts in the base class, this count is set separately from
        /// DirectPointExchangeAdmins.
        /// </summary>
        public int FlatPointExchangeAdminsCount { get; set; }
        public IEnumerable<PeoplePickerPrincipalDTO> DirectPointExchangeAdmins { get; set; }
    }
}
