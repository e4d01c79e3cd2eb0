using System.Collections.Generic;

// For all supported types of products, check here:
// documentation: https://docs.microsoft.com/en-us/office/office-365-management-api/office-365-management-activity-api-reference#auditlog-types-azureactivedirectory-exchange-sharepoint-and-mip-sensitivity-labels
// dynamic CSV:   https://download.microsoft.com/download/1/3/1/131F5C54-1033-492E-85BF-3A92CEEF180C/unifiedauditlogrecordtype-externaltable.csv
// List of UAC (key|value pair, value being a string) https://outlook.office365.com/ecp/Reporting/ReportSchema.aspx?pwmcid=6036329&ReportType=audit
namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Content type names for the audit log subscription. AuditTypes holds the subset this product
    /// supports.
    /// </summary>
    public static class AuditType
    {
        public static string AzureActiveDirectory = "Audit.AzureActiveDirectory";
        public static string SharePoint = "Audit.SharePoint";
        public static string General = "Audit.General";
        public static string Exchange = "Audit.Exchange";

        /// <summary>
        /// List of all audit product, the list only includes products that
        /// Security Manager supports
        /// </summary>
        public static List<string> AuditTypes = new List<string>
        {
            AzureActiveDirectory,
            SharePoint,
            General,
            Exchange
        };
    }
}
