using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum ClientObjectModelVersionEnum
    {
        SP2010 = 0,
        SP2013 = 1,
        SP2016 = 2,
        SP2019 = 3,
        /// <summary>
        /// SPOnline sits at 1000, well clear of the on-premises versions, so later on-premises
        /// versions can take 4 and up.
        /// </summary>
        SPOnline = 1000,
        SPO2013 = 1001,
        SPO2013Tenant = 1002,

        // Names other parts use for the members above: each stands for the same value.
        SPO = SPOnline
    }
}
