// Stand-in for Microsoft.SharePoint.Client.Utilities of the SharePoint client object model, which
// no registry here serves. The README names it.
using System;

namespace Microsoft.SharePoint.Client.Utilities
{
    [Flags]
    public enum PrincipalType
    {
        None = 0,
        User = 1,
        DistributionList = 2,
        SecurityGroup = 4,
        SharePointGroup = 8,
        All = 15
    }
}
