/*
 * Identifies one object by SPObjectID, with an optional link type id and an optional associated
 * SharePoint group id, both nullable.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class SharingLinkActionDTO
    {
        public int SPObjectID { get; set; }

        [TypeScriptIsNullable]
        public int? LinkTypeID { get; set; }

        [TypeScriptIsNullable]
        public int? AssociatedSharePointGroupID { get; set; }
    }
}
