using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Implicit 0 to 2 by position.
    /// </summary>
    [TypeScript]
    public enum SubscriptionsReportNodeTypeEnum
    {
        Subscription,
        ReportPDF,
        ReportXLSX
    }
}
