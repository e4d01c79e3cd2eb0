/*
 * Holds an alert's extra settings, which are stored as JSON: the events to ignore, and the
 * advanced filter selections keyed by filter definition Id. GetFilterValue turns a stored
 * selection's SelectedIDs into a typed FilterValue. GetFirstOrDefaultFilterValue calls it to read
 * a single value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts
{
    [TypeScript]
    public class AlertAdditionalConfiguration : BaseAlertConfiguration<AlertAdditionalConfiguration>
    {
        [JsonIgnore]
        public bool HasDefinedFilters => !AdvancedFilters.IsNullOrEmpty();
        public List<string> IgnoredEvents { get; set; } = new List<string>();

        // GUID key is FilterDefinition Id
        [TypeScriptIsNullable]
        public Dictionary<Guid, FilterSelection> AdvancedFilters { get; set; }= new Dictionary<Guid, FilterSelection>();

        public FilterValue<TFilterValue> GetFilterValue<TFilterValue>(Guid filterId)
        {
            // A filter with no stored selection gets a newly constructed FilterValue rather than a
            // missing-key exception.
            if (!AdvancedFilters.ContainsKey(filterId))
            {
                return new FilterValue<TFilterValue>();
            }

            return FilterValue<TFilterValue>.CreateFilterValue(AdvancedFilters[filterId].SelectedIDs);
        }

        public TFilterValue GetFirstOrDefaultFilterValue<TFilterValue>(Guid filterId)
        {
            FilterValue<TFilterValue> val = GetFilterValue<TFilterValue>(filterId);
            return val.FirstOrDefault();
        }
    }
}
