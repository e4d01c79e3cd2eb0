using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.Email
{
    /// <summary>
    /// Sending through Exchange Online: the mailbox mail is sent from.
    /// </summary>
    [TypeScript]
    public class ExchangeSettings
    {
        [TypeScriptIsNullable]
        public string SentFrom { get; set; }
        public bool SaveToSentItems { get; set; }
    }
}
