/*
 * Property bag for one license SKU: identifiers, status, unit counts and price. The counts and
 * price are nullable, so an absent value stays distinct from zero.
 */
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Model
{
    class SKUInfo
    {
        public string ID { get; set; }

        public Guid SkuID { get; set; }

        public string SkuPartNumber { get; set; }

        public string DisplayName { get; set; }

        public string CapabilityStatus { get; set; }

        public string AppliesTo { get; set; }

        public int? ConsumedUnits { get; set; }

        public int? PrepaidUnitsEnabled { get; set; }

        public int? PrepaidUnitsSuspended { get; set; }

        public int? PrepaidUnitsWarning { get; set; }

        public double? LicensePrice { get; set; }
    }
}
