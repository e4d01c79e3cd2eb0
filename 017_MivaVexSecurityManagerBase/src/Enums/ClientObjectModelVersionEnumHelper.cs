/*
 * Maps an on-premises SharePoint version to the client object model version enum by its major
 * number.
 */
using System;

namespace MivaVex.SecurityManager.Base.Enums
{
    public static class ClientObjectModelVersionEnumHelper
    {
        public static ClientObjectModelVersionEnum GetOnPremVersionEnum(Version version)
        {
            switch (version.Major)
            {
                case 14: return ClientObjectModelVersionEnum.SP2010;
                case 15: return ClientObjectModelVersionEnum.SP2013;
                case 16:
                    // Major 16 is split by build number: build 10001 gives SP2019, and 10000 or
                    // lower gives SP2016.
                    return version.Build > 10000 ? ClientObjectModelVersionEnum.SP2019 : ClientObjectModelVersionEnum.SP2016;
                default:
                    // Any other major version falls back to SP2013, and a null version throws
                    // NullReferenceException.
                    return ClientObjectModelVersionEnum.SP2013;
            }
        }
    }
}
