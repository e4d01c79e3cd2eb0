/*
 * Pairs a mail template with its subject line for an alert mail.
 */
namespace MivaVex.SecurityManager.Business.Alerts.MailManager
{
	using MivaVex.SecurityManager.Base.Email;

	public class AlertMailData
	{
		public IEmailTemplate MailTemplate { get; set; }
		public string MailSubject { get; set; }
	}
}
