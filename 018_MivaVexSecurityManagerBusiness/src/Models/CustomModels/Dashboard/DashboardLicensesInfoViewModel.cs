/*
 * Licence figures for the dashboard: the total, split into active, inactive and unassigned counts,
 * along with overall cost, potential savings and the count of licences with an unknown price.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class DashboardLicensesInfoViewModel
    {
        public int TotalLicensesCount { get; set; }
        public int ActiveLicensesCount { get; set; }
        public int InactiveLicensesCount { get; set; }
        public int UnassignedLicensesCount { get; set; }
        public double TotalLicensesCost { get; set; }
        public double PotentialLicensesSavings { get; set; }
        public int LicensesWithUnknownPriceCount { get; set; }
    }
}
