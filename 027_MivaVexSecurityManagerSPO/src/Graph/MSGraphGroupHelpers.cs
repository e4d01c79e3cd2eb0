/*
 * Extension methods that classify a group by scanning its GroupTypes or CreationOptions for a
 * marker value, ignoring case.
 */
using System;
using System.Linq;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public static class MSGraphGroupHelpers
    {
        public static bool IsUnifiedGroup(this IMsGraphGroup group)
        {
            // A null GroupTypes makes the expression null, and comparing with true turns that into
            // false instead of an exception.
            return group.GroupTypes?.Any(type => string.Equals(type, "Unified", StringComparison.InvariantCultureIgnoreCase)) == true;
        }

        public static bool IsYammerGroup(this IMsGraphGroup group)
        {
            return group.CreationOptions?.Any(type => string.Equals(type, "YammerProvisioning", StringComparison.InvariantCultureIgnoreCase)) == true;
        }
    }
}
