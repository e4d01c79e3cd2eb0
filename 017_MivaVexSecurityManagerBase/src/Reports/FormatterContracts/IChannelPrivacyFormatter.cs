/*
 * Report row contract carrying a channel privacy value. The value is nullable, so a row may have
 * none.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Reports.FormatterContracts
{
    [TypeScript]
    public interface IChannelPrivacyFormatter
    {
        [TypeScriptIsNullable]
        ChannelPrivacyEnum? ChannelPrivacy { get; set; }
    }
}
