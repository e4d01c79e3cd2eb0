/*
 * Extension that turns an LSE license state into the display text shown for it.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class LseToStatus
    {
        public static string ToStatus(this LSE licenseStatus)
        {
            switch (licenseStatus)
            {
                case LSE.IT:
                    return "In trial";
                case LSE.L:
                    return "Active subscirption";
                case LSE.Expired:
                    return "License expired";
                case LSE.NV:
                    return "License not valid";
                case LSE.ExpiredTrial:
                    return "Trial expired";
                // Any other LSE value, including an undefined cast number, shows as "N/A".
                default:
                    return "N/A";
            }
        }
    }
}
