/*
 * Extends IUserIconFormatter with a settable, nullable group sharing-link kind ID.
 */
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;

namespace MivaVex.SecurityManager.Base
{
    public interface ISharingLinksPrincipal : IUserIconFormatter
    {
        int? GroupSharingLinkKindID { get; set; }
    }
}
