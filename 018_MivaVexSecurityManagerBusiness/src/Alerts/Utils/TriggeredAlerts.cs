/*
 * Data bag for one triggered alert instance, holding its hit count, query text, details and actor.
 * AlertMailManager reads AlertInstance, AlertName and Details when throttling and building mails.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Utils
{
	#region

	using System;
	using System.Collections.Generic;
	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Business.Alerts.AlertDetails;

	#endregion

	public class TriggeredAlerts
	{
		public AlertInstanceDTO AlertInstance { get; set; }
		public int NumberOfHits { get; set; }
		public string AuditQuery { get; set; }
		public IEnumerable<AlertDetailsDataBase> Details { get; set; }
		public string AlertName { get; set; }
		public string PerformedByUsername { get; set; }
		public DateTime PerformedOnUTC { get; set; }
	}
}
