/*
 * Small helpers for license figures: choosing the per-user price, multiplying it by a license
 * count and rounding to cents, reading a capability status, and counting unassigned licenses.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using System;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class MicrosoftLicenseUtilities
    {
        public static double? CalculateCost(int numberOfLicenses, double? pricePerUser)
        {
            // A missing price gives a missing cost rather than zero.
            if (pricePerUser == null)
            {
                return null;
            }

            // For example, 3 licenses at 7.125 gives 21.375, which rounds away from zero to 21.38.
            return GetRoundedCost(numberOfLicenses * pricePerUser.Value);
        }

        public static double GetRoundedCost(this double cost)
        {
            return Math.Round(cost, 2, MidpointRounding.AwayFromZero);
        }

        public static double? GetPricePerUser(double? licensePricePerUser, double? customLicensePricePerUser = null)
        {
            // A custom price, when present, overrides the list price; if both are null, the result
            // is null.
            return customLicensePricePerUser ?? licensePricePerUser;
        }

        public static double? GetPricePerUser(this LicenseUtilizationEntry licenseData)
        {
            return GetPricePerUser(licenseData.LicensePrice, licenseData.CustomLicensePrice);
        }

        public static bool IsLicenseEnabled(this string capabilityStatus)
        {
            // This is an ordinal, case-sensitive match, so "enabled" or null returns false.
            return capabilityStatus == "Enabled";
        }

        public static int GetUnassignedLicensesCount(this int totalLicensesCount, int assignedLicensesCount)
        {
            // Over-assignment clamps to zero: 10 total with 12 assigned gives 0, while 10 with 4
            // assigned gives 6.
            if (totalLicensesCount <= assignedLicensesCount)
            {
                return 0;
            }

            return totalLicensesCount - assignedLicensesCount;
        }
    }
}
