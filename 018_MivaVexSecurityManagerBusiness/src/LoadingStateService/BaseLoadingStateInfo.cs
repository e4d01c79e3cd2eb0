/*
 * Holds the loading-state fields that site and group entries share; both subclasses add their own
 * identity fields.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    [TypeScript]
    public class BaseLoadingStateInfo
    {
        public int DatabaseId { get; set; }
        public LoadingStateEnum LoadingState { get; set; }

        /// <summary>
        /// Left null by LoadingStateService when the refresh time equals the last crawl time.
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime? LastRefreshTime { get; set; }
        public string StatusReason { get; set; }
        
        [TypeScriptIsNullable] public LastCrawlStatusEnum LastCrawlStatus { get; set; }

        [TypeScriptIsNullable] public double? LastCrawlDuration { get; set; }
    }
}
