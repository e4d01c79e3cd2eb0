/*
 * Declares the activity-categories grid action filter and turns its selection into export text.
 * The selection is one AuditPushFilterSelection carrying three category flags. Export text appears
 * only when the flags differ, and it lists the selected categories in a fixed order.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class AuditPushFilters : FilterBase
    {
        public override Guid Id
        {
            get => BuiltinFilters.AuditPushFilters;
        }
        public override string Name
        {
            get => "Activity Categories";
        }
        public override Guid? ParentId
        {
            get => null;
        }
        public override string StoredProcedureParameterName
        {
            // Empty because the filter is not passed as a stored procedure parameter.
            get => string.Empty;
        }
        public override int Ordinal
        {
            get => 100;
        }
        public override FilterPositionEnum FilterPosition
        {
            get => FilterPositionEnum.GridAction;
        }
        /// <summary>
        /// Loads no options, and the method completes with null.
        /// </summary>
        public override async Task<IEnumerable> LoadData(IFilters filterValues = null)
        {
            return null;
        }
        public override string GetFilterExportDetails(IFilters filterValues = null)
        {
            // Returns no export text when no filter values are supplied or the selection is not
            // valid.
            if (filterValues == null || !filterValues.GetFilterValue<AuditPushFilterSelection>(BuiltinFilters.AuditPushFilters).HasValidSelection) 
            { 
                return null; 
            }


            var keepAliveState = filterValues
                               .GetFilterValue<AuditPushFilterSelection>(BuiltinFilters.AuditPushFilters)
                               .FirstOrDefault();
            // Example: with all three flags true, or all false, the selection is inactive and null
            // is returned.
            if (keepAliveState == null || keepAliveState.IsInactive) { return null; }

            var selectedStates = new List<string>();
            // The order is fixed: with Analytics and Security selected the result is "Activity
            // Categories: Analytics, Security".
            if (keepAliveState.AnalyticsSelected) selectedStates.Add("Analytics");
            if (keepAliveState.ConfigurationSelected) selectedStates.Add("Configuration");
            if (keepAliveState.SecuritySelected) selectedStates.Add("Security");
            
            string state = string.Join(", ", selectedStates);
            return $"{Name}: {state}";
        }
    }

    public class AuditPushFilterSelection
    {
        public bool AnalyticsSelected { get; set; }
        public bool ConfigurationSelected { get; set; }
        public bool SecuritySelected { get; set; }
        /// <summary>
        /// True when all three flags are equal, so both choosing everything and choosing nothing
        /// count as inactive.
        /// </summary>
        public bool IsInactive
        {
            get{ return AnalyticsSelected == ConfigurationSelected && AnalyticsSelected == SecuritySelected; }
        }
    }
}
