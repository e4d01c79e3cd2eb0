using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings.Email
{
    /// <summary>
    /// How the product sends email (through Exchange Online or an SMTP server), the logo its
    /// emails show and the time of day scheduled reports are sent.
    /// </summary>
    [TypeScript]
    public class EmailSettingsDto
    {
        public EmailModeEnum SelectedEmailMode { get; set; }
        public ExchangeSettings ExchangeSettings { get; set; }
        public SmtpSettings SmtpSettings { get; set; }
        [TypeScriptIsNullable]
        public string LogoUrl { get; set; }
        public DateTime ScheduledReportsJobTime { get; set; }

        /// <summary>
        /// Settings of a tenant that never saved any: Exchange Online with no sender yet, and
        /// scheduled reports sent at 6 in the morning.
        /// </summary>
        public static EmailSettingsDto GetDefaultSettings()
        {
            return new EmailSettingsDto
            {
                SelectedEmailMode = EmailModeEnum.ExchangeOnline,
                ExchangeSettings = new ExchangeSettings(),
                SmtpSettings = new SmtpSettings(),
                ScheduledReportsJobTime = DateTime.Today.AddHours(6)
            };
        }

        /// <summary>
        /// True when mail can be sent: the selected mode has a sender, and SMTP also a server.
        /// </summary>
        public static bool IsValid(EmailSettingsDto settings)
        {
            if (settings == null)
            {
                return false;
            }

            switch (settings.SelectedEmailMode)
            {
                case EmailModeEnum.ExchangeOnline:
                    return !string.IsNullOrEmpty(settings.ExchangeSettings?.SentFrom);
                case EmailModeEnum.SMTP:
                    return !string.IsNullOrEmpty(settings.SmtpSettings?.SentFrom)
                        && !string.IsNullOrEmpty(settings.SmtpSettings.OutgoingServerName);
                default:
                    return false;
            }
        }
    }
}
