/*
 * Immutable pairing of a SKU guid with a principal id, both set in the constructor.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class UserLicenseEntry
    {
        public Guid SkuID { get; }
        public int PrincipalID { get; }

        public UserLicenseEntry(Guid skuID, int principalId)
        {
            SkuID = skuID;
            PrincipalID = principalId;
        }
    }
}
