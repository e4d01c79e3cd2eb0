/*
 * Collects the ids of alerts recorded as sent; the set starts empty.
 */
namespace MivaVex.SecurityManager.Business.Alerts.MailManager
{
	using System.Collections.Generic;

	public class AlertMailResults
	{
		public AlertMailResults()
		{
			SentAlertIds = new HashSet<int>();
		}

		public HashSet<int> SentAlertIds { get; set; }
	}
}
