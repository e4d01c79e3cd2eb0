/*
 * Classifies report types: the five audit-log kinds listed, ExchangeLog included, return true.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class ReportTypeExtensions
    {
        public static bool IsAuditReportType(this ReportTypeEnum reportType)
        {
            switch (reportType)
            {
                case ReportTypeEnum.AuditOverview:
                case ReportTypeEnum.AuditOneDriveForBusiness:
                case ReportTypeEnum.AuditSharePoint:
                case ReportTypeEnum.AuditTeams:
                case ReportTypeEnum.ExchangeLog:
                    return true;
                // Any value not listed, including an undefined cast number, returns false.
                default:
                    return false;
            }
        }
    }
}
