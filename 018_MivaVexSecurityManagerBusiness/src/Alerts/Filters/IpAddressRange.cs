/*
 * Turns an IPv4 pattern in which any octet may be "*" into an inclusive minimum and maximum
 * address, and tests addresses against them. A wildcard becomes 0 in the minimum and 255 in the
 * maximum, and other octets are copied to both. An invalid pattern makes the constructor throw
 * ArgumentException.
 */
using System;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Alerts.Filters
{
    public class IpAddressRange
    {
        private const string WILDCARD = "*";
        private const int MAX_OCTET_LENGTH = 4;

        private readonly string _ipAddressRange;
        private readonly IpAddress _min;
        private readonly IpAddress _max;

        public IpAddressRange(string ipAddressRange)
        {
            _ipAddressRange = ipAddressRange;
            
            if (!tryParseOctets(ipAddressRange, out var rangeOctet))
            {
                throw new ArgumentException($"Only IPv4 addresses supported with wildcard characters {WILDCARD}");
            }

            _min = getMin(rangeOctet);
            _max = getMax(rangeOctet);
        }

        public bool IsIpAddressInRange(IpAddress address)
        {
            var min = address.CompareTo(_min) >= 0;
            var max = address.CompareTo(_max) <= 0;

            return min && max;
        }
        
        private bool tryParseOctets(string ipAddressRange, out string[] octets)
        {
            var octetStrings = ipAddressRange.Split('.');
            
            // Each of the four parts must be the wildcard or a byte value, which lets getMin and
            // getMax call byte.Parse without failing.
            if (octetStrings.Length == MAX_OCTET_LENGTH &&
                octetStrings.All(x => x == WILDCARD || byte.TryParse(x, out _)))
            {
                octets = octetStrings;
                return true;
            }
            
            octets = null;
            return false;
        }

        private IpAddress getMin(string[] rangeOctet)
        {
            var octet = rangeOctet.Select(x =>
            {
                if (x == WILDCARD) return byte.MinValue;
                return byte.Parse(x);
            }).ToArray();

            return new IpAddress(octet);
        }

        private IpAddress getMax(string[] rangeOctet)
        {
            var octet = rangeOctet.Select(x =>
            {
                if (x == WILDCARD) return byte.MaxValue;
                return byte.Parse(x);
            }).ToArray();

            return new IpAddress(octet);
        }
    }
}
