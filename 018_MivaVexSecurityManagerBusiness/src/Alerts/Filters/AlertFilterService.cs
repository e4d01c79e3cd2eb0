/*
 * Runs an alert's advanced filters over audit data one after another. Without a configuration or
 * defined filters, the raw data comes back as is. For each filter key, a handler and its selection
 * are looked up by GUID, and the handler's output becomes the next handler's input, so each filter
 * narrows what the previous ones left. Keys with no known handler are skipped.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Business.Alerts.Filters
{
    public class AlertFilterService
    {
        public IEnumerable<AuditData> Filter(IAlertContext alertContext, IEnumerable<AuditData> rawAuditData, AlertAdditionalConfiguration additionalConfiguration)
        {
            if (additionalConfiguration is null || !additionalConfiguration.HasDefinedFilters)
            {
                return rawAuditData;
            }

            var filteredAuditData = rawAuditData;

            // The return inside this lambda only skips the current key; the remaining keys are
            // still processed.
            additionalConfiguration.AdvancedFilters.Keys.ForEach(filterKey =>
            {
                var filterHandler = getFilterHandler(filterKey, alertContext);
                if (filterHandler is null)
                {
                    return;
                }

                // If the selection comes back null, a handler built on AlertFilterHandlerBase
                // returns the data unchanged, so a filter key with no stored value filters
                // nothing.
                var filterSelection = getFilterSelection(filterKey, additionalConfiguration);
                
                filteredAuditData = filterHandler.Filter(filteredAuditData, filterSelection);
            });

            return filteredAuditData;
        }

        private IAlertFilterHandler<AuditData> getFilterHandler(Guid filterGuid, IAlertContext alertContext)
        {
            if (filterGuid == BuiltinFilters.AlertActorUserSelectionFilter)
            {
                return new ActorUserFilterHandler(alertContext);
            }

            if (filterGuid == BuiltinFilters.AlertTargetUserSelectionFilter)
            {
                return new TargetUserFilterHandler(alertContext);
            }

            if (filterGuid == BuiltinFilters.AlertIpRangeFilter)
            {
                return new IpRangeFilterHandler();
            }

            return null;
        }
        
        /// <summary>
        /// The type returned must be the handler's TFilterValue, because
        /// AlertFilterHandlerBase.Filter throws for any other non-null type. Both user filters read
        /// AlertUserSelectionDTO and the IP range filter reads IpRangeSelectionDTO.
        /// </summary>
        private object getFilterSelection(Guid filterGuid, AlertAdditionalConfiguration additionalConfiguration)
        {
            if (filterGuid == BuiltinFilters.AlertActorUserSelectionFilter)
            {
                return additionalConfiguration.GetFirstOrDefaultFilterValue<AlertUserSelectionDTO>(filterGuid);
            }

            if (filterGuid == BuiltinFilters.AlertTargetUserSelectionFilter)
            {
                return additionalConfiguration.GetFirstOrDefaultFilterValue<AlertUserSelectionDTO>(filterGuid);
            }

            if (filterGuid == BuiltinFilters.AlertIpRangeFilter)
            {
                return additionalConfiguration.GetFirstOrDefaultFilterValue<IpRangeSelectionDTO>(filterGuid);
            }

            return null;
        }
    }
}
