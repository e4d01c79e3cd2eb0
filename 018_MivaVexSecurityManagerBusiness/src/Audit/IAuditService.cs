using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Read access to stored audit events: report rows, single-row detail and SharePoint object
    /// analytics.
    /// </summary>
    public interface IAuditService
    {

        /// <summary>
        /// Upper row count for UI reports, taken from the MaxNumberOfRowsInReportUI option.
        /// </summary>
        int MaxRowsInReport { get; }

        /// <summary>
        /// Execute the query defined within the <see cref="BaseQueryableProperties"/> object.<br />
        /// </summary>
        /// <typeparam name="TQueryableProperty"></typeparam>
        /// <param name="queryableProperty">
        /// This object defines how and which field will be used to search the index(es), building the query to execute.
        /// </param>
        /// <param name="cancellationToken"></param>
        /// <param name="maxResultsToReturn">Max rows to return, if null then use the value defined in this.MaxRowsInReport</param>
        /// <param name="getAdditionalInfos">
        /// Default false, set to true if the AuditData return items from GetAuditReportData() method should have all the additional properties present within the index as AdditionalInfos,
        /// example: Flows will have it's associated key|values mapped to Audit.AdditionalInfos.
        /// </param>
        /// <returns></returns>
        List<AuditData> GetAuditReportData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TQueryableProperty : BaseQueryableProperties;

        /// <summary>
        /// In addition to the <see cref="GetAuditReportData{TQueryableProperty}"/> method, this method allows the user to
        /// select what type of object should the method return, the object must extend <see cref="AuditData"/> class<br />
        /// Example: we need a specific object with added fields based on our business logic, we then define that object
        /// like this:
        /// <code>
        /// public class MPAuditInfo : AuditData
        /// {
        ///     public bool IsSelected { get; set; }
        /// }
        /// </code>
        /// The IsSelected property could be set in the MLFE UI, and then we would call this method like this:
        /// <code>
        /// List<MPAuditInfo> someMPAuditInfo = GetAuditReportData<MPAuditInfo, TQueryableProperty>(x, y, z, a)
        /// </code>
        /// </summary>
        /// <typeparam name="TAuditData">
        /// Expects a class that extends <see cref="AuditData"/>
        /// </typeparam>
        /// <typeparam name="TQueryableProperty"></typeparam>
        /// <param name="queryableProperty"><see cref="GetAuditReportData{TQueryableProperty}"/></param>
        /// <param name="cancellationToken"></param>
        /// <param name="maxResultsToReturn"><see cref="GetAuditReportData{TQueryableProperty}"/></param>
        /// <param name="getAdditionalInfos"><see cref="GetAuditReportData{TQueryableProperty}"/></param>
        /// <returns></returns>
        List<TAuditData> GetAuditReportData<TAuditData, TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TAuditData : AuditData, new()
            where TQueryableProperty : BaseQueryableProperties;

        /// <summary>
        /// Runs the same query as GetAuditReportData but returns unmapped entries.
        /// getAdditionalInfos has no effect here, because no mapping takes place.
        /// </summary>
        IEnumerable<CosmosAuditLogQueryResultEntry> GetCosmosRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TQueryableProperty : BaseQueryableProperties;

        /// <summary>
        /// For info xml documentation
        /// <see cref="GetAuditReportData{TQueryableProperty}"/>
        /// </summary>
        /// <typeparam name="TQueryableProperty"></typeparam>
        /// <param name="queryableProperty"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="maxResultsToReturn"></param>
        /// <param name="getAdditionalInfos"></param>
        /// <returns></returns>
        IIndexSearchResult GetRawAuditData<TQueryableProperty>(TQueryableProperty queryableProperty, CancellationToken cancellationToken, int? maxResultsToReturn = null, bool getAdditionalInfos = false, FieldSelectorTypeEnum fieldSelectorType = FieldSelectorTypeEnum.Full)
            where TQueryableProperty : BaseQueryableProperties;

        /// <summary>
        /// Creates an <see cref="AuditInfo"/> object
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<AuditInfo> GetSelectedRowAuditInfo(AuditInfoDTO query, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves analytic data based on passed in SPGuid, with the site collection GUID the audit data can be filtered
        /// </summary>
        /// <param name="tenantGuid">Tenant ID to use as filter</param>
        /// <param name="spObjectInfo">SharePoint object (as per the <see cref="SharePointObjectTypeEnum"/>) we want the analytic data for</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Analytics metadata</returns>
        Task<AnalyticsData> GetSpObjectAnalyticsData(Guid tenantGuid, SharePointObjectInfo spObjectInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the additional row information by the id from the specific index.
        /// The <see cref="ExecutionStatistics"/> object supports this method.
        /// The additional row information is displayed when a row is selected in the UI.
        /// </summary>
        /// <param name="id">ID of the record to retrieve</param>
        /// <returns></returns>
        IEnumerable<AuditRowDetailsDTO> GetRowDetailsByIntId<TSchema>(int id, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the additional row information by the id from the specific index.
        /// The additional row information is displayed when a row is selected in the UI.
        /// </summary>
        /// <param name="id">ID of the record to retrieve</param>
        /// <returns></returns>
        IEnumerable<AuditRowDetailsDTO> GetRowDetailsByGuidId(Guid tenantGuid, Guid id, DateTime creationTime, CancellationToken cancellationToken);

        Task<long> GetIndexEventNumber(CancellationToken cancellationToken);
    }
}
