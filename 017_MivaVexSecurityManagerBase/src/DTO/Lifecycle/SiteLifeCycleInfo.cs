/*
 * Pairs a site id with its state; BaseLifecycleActionDto lists these as the sites a lifecycle
 * action covers.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Lifecycle
{
    [TypeScript]
    public class SiteLifeCycleInfo
    {
        /// <summary>
        /// Site id
        /// </summary>
        public int SiteId { get; set; }

        /// <summary>
        /// Site's state
        /// </summary>
        public SiteStateEnum State { get; set; }
    }
}
