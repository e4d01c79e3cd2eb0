/*
 * Carries one directory role's identity, description, display name and template id as plain
 * settable properties.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class DirectoryRoleInfo
    {
        public string Id { get; set; }
        /// <summary>
        /// Nullable, so a role that has no deletion time can be left null.
        /// </summary>
        public DateTime? DeletedDateTime { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string RoleTemplateId { get; set; }
    }
}
