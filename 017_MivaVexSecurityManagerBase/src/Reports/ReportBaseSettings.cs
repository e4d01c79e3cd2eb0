/*
 * Settings holder that must be built with a report control type; it has no parameterless
 * constructor.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports
{
    public class ReportBaseSettings
    {
        public ReportBaseSettings(ReportControlTypeEnum reportControlType)
        {
            ControlType = reportControlType;
        }
        public ReportControlTypeEnum ControlType { get; set; }
    }
}
