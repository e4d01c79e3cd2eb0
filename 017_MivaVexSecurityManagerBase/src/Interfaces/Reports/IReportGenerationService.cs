/*
 * Extends IReportGenerator with the two steps around report generation: building an IFilters from
 * a filter hash and Guid-keyed selections, and composing a report key.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.Reports;

    public interface IReportGenerationService : IReportGenerator
    {
        Task<IFilters> GetReportFilters(string filterHash, Dictionary<Guid, FilterSelection> queryFilters, Dictionary<Guid, FilterSelection> filters, IPointSecurityContext securityContext, CancellationToken abortToken);

        /// <summary>
        /// The key is built from four plain strings only, with no security context or filters
        /// object.
        /// </summary>
        string GenerateReportKey(string userName, string filterHash, string exportType, string reportName);
    }
}
