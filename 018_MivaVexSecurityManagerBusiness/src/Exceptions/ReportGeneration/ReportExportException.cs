/*
 * API exception for report export failures that can also record the tenant, user, report and
 * export type involved. The properties have only getters, so only the constructors set them and
 * they cannot change afterwards.
 */
using System;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.ReportGeneration
{
    public class ReportExportException : ApiException
    {
        /// <summary>
        /// Stays 0, and the three string properties stay null, when the exception is built with
        /// either of the first two constructors.
        /// </summary>
        public int TenantId { get; }
        public string UserName { get; }
        public string ReportName { get; }
        public string ExportType { get; }
        
        public ReportExportException(){}
        public ReportExportException(string errorDescription, Exception innerException) : base(errorDescription, innerException)
        {
        }
        /// <summary>
        /// Sets only the context: no description is passed, so the message is whatever
        /// ApiException's parameterless constructor gives.
        /// </summary>
        public ReportExportException(int tenantId, string userName, string reportName, string exportType) : base()
        {
            TenantId = tenantId;
            ReportName = reportName;
            ExportType = exportType;
            UserName = userName;
        }
        public ReportExportException(string errorDescription, int tenantId, string userName, string reportName,
            string exportType) : base(errorDescription)
        {
            TenantId = tenantId;
            ReportName = reportName;
            ExportType = exportType;
            UserName = userName;
        }
        public ReportExportException(string errorDescription, Exception innerException, int tenantId, string userName, string reportName,
            string exportType) : base(errorDescription, innerException)
        {
            TenantId = tenantId;
            ReportName = reportName;
            ExportType = exportType;
            UserName = userName;
        }
        

    }
}
