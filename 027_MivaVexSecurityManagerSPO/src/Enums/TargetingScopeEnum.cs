using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Enums
{
    /// <summary>
    /// Tenant is 1, so an unset value 0 is no scope; ListItem is implicitly 5.
    /// </summary>
    public enum TargetingScopeEnum
    {
        /// <summary>
        /// Tenant
        /// </summary>
        Tenant = 1,
        /// <summary>
        /// Site Collection
        /// </summary>
        SiteCollection,
        /// <summary>
        /// Sub Site
        /// </summary>
        Site,
        /// <summary>
        /// List or libraries
        /// </summary>
        List,
        /// <summary>
        /// A single item within a list or library.
        /// </summary>
        ListItem
    }
}
