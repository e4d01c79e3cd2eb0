/*
 * Keeps or drops audit records according to whether their source IP lies in any configured range.
 * Selection All returns the input as it is. Otherwise ranges are built from the DTO and each
 * record is tested lazily inside Where, so exceptions surface only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Alerts.Filters;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    /// <summary>
    /// Filters <see cref="AuditData"/> by the source IP address.
    /// </summary>
    public class IpRangeFilterHandler : AlertFilterHandlerBase<IpRangeSelectionDTO>
    {
        public override IEnumerable<AuditData> Filter(IEnumerable<AuditData> originalData, IpRangeSelectionDTO filterSelection)
        {
            if (filterSelection.Selection == IpRangeSelectionFilterEnum.All)
            {
                return originalData;
            }

            // Deferred Select: range objects are built anew each time the sequence is enumerated.
            var ipRanges = filterSelection.IpRanges.Select(x => new IpAddressRange(x));

            return originalData.Where(auditData =>
            {
                if (!(auditData is IIpRangeFilterable ipRangeFilterable))
                {
                    throw new ArgumentOutOfRangeException($"Specified audit data doesn't implement {nameof(IIpRangeFilterable)}. Type of data: {auditData.GetType()}");
                }

                // Records without an address pass under every selection.
                if (string.IsNullOrEmpty(ipRangeFilterable.IpAddress))
                {
                    return true;
                }

                // An address that is not IPv4 (IPv6, say) lies in none of the IPv4 ranges.
                IpAddress ipAddress = null;
                // An address the IpAddress constructor rejects with ArgumentException is left null
                // and treated as outside all ranges. AnyOfSelected then drops the record and
                // NoneOfSelected keeps it.
                try
                {
                    ipAddress = new IpAddress(ipRangeFilterable.IpAddress);
                }
                catch (ArgumentException)
                {
                }
                var isInRange = ipAddress != null && isIpAddressInAnyRange(ipAddress, ipRanges);

                switch (filterSelection.Selection)
                {
                    case IpRangeSelectionFilterEnum.All:
                        return true;
                    case IpRangeSelectionFilterEnum.AnyOfSelected:
                        return isInRange;
                    case IpRangeSelectionFilterEnum.NoneOfSelected:
                        return !isInRange;
                    default:
                        throw new ArgumentOutOfRangeException($"{nameof(IpRangeSelectionFilterEnum)} out of bounds");
                }
            });
        }

        /// <summary>
        /// ORs every range's result rather than stopping at the first match; an empty range list
        /// gives false.
        /// </summary>
        private bool isIpAddressInAnyRange(IpAddress ipAddress, IEnumerable<IpAddressRange> ranges)
        {
            var isInAnyRange = false;
            ranges.ForEach(x => isInAnyRange |= x.IsIpAddressInRange(ipAddress));
            return isInAnyRange;
        }
    }
}
