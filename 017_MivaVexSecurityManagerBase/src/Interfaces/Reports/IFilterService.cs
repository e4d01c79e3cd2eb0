/*
 * Expands a stored filter selection and applies advanced filters to a typed value set, both scoped
 * by tenant and security context.
 */
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Reports;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    public interface IFilterService
    {
        /// <summary>
        /// Omitted arguments give throttleValue -1 and leave security trimming on, since
        /// isSecurityTrimmingDisabled defaults to false.
        /// </summary>
        Task<bool> ExpandFilterSelectionAsync(
            Guid filterId,
            Dictionary<Guid, FilterSelection> originalFilterSelection,
            int tenantId,
            IPointSecurityContext securityContext,
            CancellationToken cancellationToken,
            int throttleValue = -1,
            bool isSecurityTrimmingDisabled = false);

        /// <summary>
        /// Synchronous even though it accepts a CancellationToken; returns a FilterValue&lt;T&gt;
        /// with the same element type as its input.
        /// </summary>
        FilterValue<T> ApplyAdvancedFilterToSelection<T>(
            Guid filterId,
            IPointSecurityContext securityContext,
            FilterValue<T> unfilteredValues,
            List<AdvancedFilteringTypeEnum> advancedFilters,
            int tenantId,
            CancellationToken cancellationToken,
            bool isSecurityTrimmingDisabled = false);
    }
}
