/*
 * Pairs an alert instance with the subject and template of the mail for it.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Email;

namespace MivaVex.SecurityManager.Business.Alerts.Utils
{
    public class TriggeredAlertMailInfo
    {
        public AlertInstanceDTO AlertInstance { get; set; }
        public string Subject { get; set; }
        public IEmailTemplate MailTemplate { get; set; }
    }
}
