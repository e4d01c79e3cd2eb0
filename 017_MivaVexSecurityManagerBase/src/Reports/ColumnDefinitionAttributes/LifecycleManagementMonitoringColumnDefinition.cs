/*
 * Report column attribute for lifecycle management monitoring; only FormatType differs from the
 * ColumnDefinition defaults.
 */
namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    using MivaVex.SecurityManager.Base.Enums.Reports;

    public class LifecycleManagementMonitoringColumnDefinition : ColumnDefinition
    {
        public LifecycleManagementMonitoringColumnDefinition() : base()
        {
            FormatType = FormatTypeEnum.LifecycleManagementMonitoring;
        }
    }
}
