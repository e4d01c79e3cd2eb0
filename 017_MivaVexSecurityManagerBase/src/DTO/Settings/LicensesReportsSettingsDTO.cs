/*
 * Holds license report settings: a number of days used as the inactivity threshold, a currency,
 * and a list of LicenseInfo entries, each keyed by a SKU Guid.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class LicensesReportsSettingsDTO
    {
        public int DaysToConsiderInactive { get; set; }
        public CurrencyCodeEnum CurrencyCode { get; set; }
        public IEnumerable<LicenseInfo> Licenses { get; set; }
    }

    [TypeScript]
    public class LicenseInfo
    {
        public Guid SkuId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Both prices are nullable, so a license can have neither price, either one, or both, and
        /// nothing in this class chooses between them.
        /// </summary>
        [TypeScriptIsNullable]
        public double? PricePerUser { get; set; }

        [TypeScriptIsNullable]
        public double? CustomPricePerUser { get; set; }
    }
}
