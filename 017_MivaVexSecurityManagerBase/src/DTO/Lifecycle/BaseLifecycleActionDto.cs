/*
 * Carries a lifecycle action request: an optional justification comment plus the sites it targets,
 * each with its state; KeepSiteUntilDTO extends it with an end date.
 */
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Lifecycle
{
    [TypeScript]
    public class BaseLifecycleActionDto : BaseActionDTO
    {
        /// <summary>
        /// Comment or justification
        /// </summary>
        [TypeScriptIsNullable]
        public string Comment { get; set; }

        /// <summary>
        /// Site Ids list
        /// </summary>
        public List<SiteLifeCycleInfo> Sites { get; set; }
    }
}
