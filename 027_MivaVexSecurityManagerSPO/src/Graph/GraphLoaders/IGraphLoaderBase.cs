using MivaVex.SecurityManager.SPO.Model.Beta.Reports;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    /// <summary>
    /// Operations common to the group and tenant loaders.
    /// </summary>
    public interface IGraphLoaderBase
    {
        /// <summary>
        /// Root URL used where callers pass no sharePointRootUrl.
        /// </summary>
        Task<string> GetSharePointRootUrlAsync();

        /// <summary>
        /// Get data for Teams/SharePoint/OneDrive usage reports, uses 'Microsoft Graph Beta'
        /// See: https://docs.microsoft.com/en-us/graph/reportroot-get-teamsuseractivityuserdetail for more info
        /// </summary>
        /// <typeparam name="T">If don't know what to put into T, check the xml-properties</typeparam>
        /// <param name="range">Date range of the usage information</param>
        Task<IEnumerable<T>> GetReportDataAsync<T>(ReportDateRangeEnum range = ReportDateRangeEnum.D7);
    }
}
