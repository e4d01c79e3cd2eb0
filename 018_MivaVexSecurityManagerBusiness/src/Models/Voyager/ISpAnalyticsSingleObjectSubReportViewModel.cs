/*
 * A single-object sub-report shape that exposes only a read-only IsEmpty check.
 */
namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    public interface ISpAnalyticsSingleObjectSubReportViewModel
    {
        bool IsEmpty { get; }
    }
}
