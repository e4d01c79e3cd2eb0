using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.DTO.Lifecycle
{
    /// <summary>
    /// Keeps the listed sites until the given date.
    /// </summary>
    [TypeScript]
    public class KeepSiteUntilDTO : BaseLifecycleActionDto
    {
        /// <summary>
        /// End date to keep the site
        /// </summary>
        public DateTime KeepSiteUntil { get; set; }
    }
}
