/*
 * Row type for license use per SKU, with assigned, total and inactive counts, a list price and a
 * custom price. It holds no logic.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses
{
    public class LicenseUtilizationEntry
    {
        public string ID { get; set; }
        public Guid SkuID { get; set; }
        public string SkuPartNumber { get; set; }
        public string CapabilityStatus { get; set; }
        public string LicenseName { get; set; }
        public int AssignedLicenses { get; set; }
        public int TotalLicenses { get; set; }
        public int InactiveLicenses { get; set; }
        /// <summary>
        /// Both prices are nullable, so a missing price stays null and is not read as a zero price.
        /// </summary>
        public double? LicensePrice { get; set; }
        public double? CustomLicensePrice { get; set; }
    }
}
