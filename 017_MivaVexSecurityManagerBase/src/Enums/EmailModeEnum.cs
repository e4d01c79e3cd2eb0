using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum EmailModeEnum
    {
        /// <summary>
        /// ExchangeOnline is 0, so it is the default mode for an unset value.
        /// </summary>
        [Description("Exchange Online")] ExchangeOnline = 0,
        [Description("SMTP")] SMTP = 1,
        /// <summary>
        /// The name callers use for sending through Exchange Online (over Microsoft Graph).
        /// </summary>
        Graph = ExchangeOnline,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Exchange Online")] Exchange = ExchangeOnline,
        [Description("Exchange Online")] OutlookAndOffice365 = ExchangeOnline,
        [Description("SMTP")] Smtp = SMTP
    }
}
