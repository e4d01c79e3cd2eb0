/*
 * Report row contract carrying a group database id, which may be null.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IChannelLinkFormatter
    {
        [TypeScriptIsNullable]
        int? GroupDbId { get; set; }   
    }
}
