/*
 * Holds an IPv4 address as four bytes and orders addresses octet by octet, most significant first,
 * which is how IpAddressRange compares addresses against its bounds. It is built either from
 * dotted text or from a four-byte array; anything else throws ArgumentException.
 */
using System;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Alerts.Filters
{
    public class IpAddress: IComparable<IpAddress>
    {
        private const int MAX_OCTET_LENGTH = 4;
        private readonly string _ipAddress;
        public byte[] Octets { get; }
        
        public IpAddress(string ipAddress)
        {
            _ipAddress = ipAddress;
            
            if (!tryParseOctets(ipAddress, out var octets))
            {
                throw new ArgumentException($"Passed octet array has to have {MAX_OCTET_LENGTH} elements");
            }

            Octets = octets;
        }

        public IpAddress(byte[] octets)
        {
            if (octets.Length != MAX_OCTET_LENGTH)
            {
                throw new ArgumentException($"Passed octet array has to have {MAX_OCTET_LENGTH} elements");
            }

            Octets = octets;
        }
        
        private bool tryParseOctets(string ipAddress, out byte[] octets)
        {
            var octetStrings = ipAddress.Split('.');
            
            if (octetStrings.Length == MAX_OCTET_LENGTH &&
                octetStrings.All(x => byte.TryParse(x, out _)))
            {
                octets = octetStrings.Select(byte.Parse).ToArray();
                return true;
            }
            
            octets = null;
            return false;
        }

        public int CompareTo(IpAddress other)
        {
            for (int i = 0; i < Octets.Length; i++)
            {
                var compare = Octets[i].CompareTo(other.Octets[i]);
                if (compare != 0)
                {
                    return compare;
                }
            }

            return 0;
        }
    }
}
