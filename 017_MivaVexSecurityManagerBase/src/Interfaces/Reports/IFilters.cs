namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    using System;
    using System.Collections.Generic;

    using MivaVex.SecurityManager.Base.Enums.Reports;
    using MivaVex.SecurityManager.Base.Reports;

    public interface IFilters
    {
        /// <summary>
        /// Setting isSecurityTrimmingDisabled to true asks for the value without security trimming;
        /// the default keeps trimming on. By default an "all" selection comes back expanded into its
        /// values; allowEmptyCollection takes it as the empty value that stands for all, and with
        /// allowAll false it counts only as the ids it names.
        /// </summary>
        FilterValue<T> GetFilterValue<T>(Guid id, bool isSecurityTrimmingDisabled = false, bool allowEmptyCollection = false, bool allowAll = true);
        /// <summary>
        /// The out parameter reports whether, and how, loading this value was throttled.
        /// </summary>
        FilterValue<T> GetThrottledFilterValue<T>(Guid id, out ReportThrottlingStateEnum throttleType, bool isSecurityTrimmingDisabled = false);
        Dictionary<Guid, FilterSelection> GetFilterSelection();
        void AddDefaultFilterValue<T>(Guid id, FilterValue<T> filterValue);
        void AddFilterValue<T>(Guid id, FilterValue<T> filterValue);
        /// <summary>
        /// Returns an IFilters that callers can change without touching this instance.
        /// </summary>
        IFilters Clone();
    }
}
