/*
 * Holds the access settings that EnterpriseAccessSettingsDto inherits: admin and global-viewer
 * counts, the direct principals for each, and a reader flag.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class AccessSettingsBase
    {
        /// <summary>
        /// Counts are stored on their own, and nothing here derives them from the collections below
        /// or checks them against those collections.
        /// </summary>
        public int FlatPointAdminsCount { get; set; }
        public int FlatPointGlobalViewersCount { get; set; }

        public IEnumerable<PeoplePickerPrincipalDTO> DirectPointAdmins { get; set; }
        public IEnumerable<PeoplePickerPrincipalDTO> DirectPointGlobalViewers { get; set; }
        public bool IsPointGlobalReaderEnabled { get; set; }
    }
}
