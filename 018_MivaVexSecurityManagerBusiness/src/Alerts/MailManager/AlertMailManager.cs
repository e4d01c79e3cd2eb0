/*
 * Turns triggered alerts into queued alert emails through three methods whose outputs feed the
 * next by type. TrimAlertsThatAreThrottled drops alerts whose instance already reached its mail
 * limit for the current UTC day. CreateAlertMailInfos builds a subject and template for each alert
 * that has a new history entry. TryToSendAlertMails resolves recipients per instance and hands one
 * high-priority request per alert to the tenant's database email sender.
 */
namespace MivaVex.SecurityManager.Business.Alerts.MailManager
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using MivaVex.SecurityManager.Base.Alerts;
	using MivaVex.SecurityManager.Base.DTO.Email;
	using MivaVex.SecurityManager.Base.Enums;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
	using MivaVex.SecurityManager.Business.Alerts.Interfaces;
	using MivaVex.SecurityManager.Business.Alerts.Utils;
	using MivaVex.SecurityManager.Business.Email;
	using MivaVex.SecurityManager.Business.Email.Templates.Alerts.SiteAlerts.TemplateData;
	using MivaVex.SecurityManager.Business.Services.Contracts;

	#endregion

	public class AlertMailManager : IAlertMailManager
	{
		private readonly IAlertPrincipalService _alertPrincipalService;
		private readonly IAlertService _alertService;
		private readonly IEmailSenderFactory _emailSenderFactory;
		private readonly ISettingsService _settingsService;

		public AlertMailManager(IAlertPrincipalService alertPrincipalService, IAlertService alertService,
			IEmailSenderFactory emailSenderFactory, ISettingsService settingsService)
		{
			_alertPrincipalService = alertPrincipalService;
			_alertService = alertService;
			_emailSenderFactory = emailSenderFactory;
			_settingsService = settingsService;
		}

		public async Task TryToSendAlertMails(int tenantId, List<TriggeredAlertMailInfo> triggeredAlerts)
		{
			// Recipients are fetched once for all instances and keyed by alert instance id.
			var usersEmails =
				await _alertPrincipalService.GetUsersToSendAlertMail(
					triggeredAlerts.Select((al) => al.AlertInstance));

			var emailRequests = new List<EmailRequestDTO>();
			// Alerts whose instance has no recipient entry are skipped. Empty addresses are
			// dropped before joining, so ["u1", "", "u2"] becomes "u1;u2".
			foreach (var alert in triggeredAlerts)
				if (usersEmails.ContainsKey(alert.AlertInstance.Id))
				{
					var users = usersEmails[alert.AlertInstance.Id];

					emailRequests.Add(new EmailRequestDTO
					{
						TenantId = tenantId,
						MessageData = new MessageDataDTO
						{
							Subject = alert.Subject,
							EmailTemplate = alert.MailTemplate,
							SendTo = string.Join(";",
								users.Where(m => !string.IsNullOrEmpty(m))),
						},
						DateRequested = DateTime.UtcNow,
						Priority = EmailPriorityEnum.High
					});
				}

			// The sender is called even when no requests were built.
			var dbEmailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenantId);
			await dbEmailSender.SendEmailsAsync(emailRequests);
		}

		/// <summary>
		/// Trim alerts that reached their mail quota for the current day
		/// </summary>
		/// <param name="triggeredAlerts"></param>
		/// <returns></returns>
		public async Task<List<TriggeredAlerts>> TrimAlertsThatAreThrottled(List<TriggeredAlerts> triggeredAlerts)
		{
			// Counts are taken from UTC midnight, so the quota resets at the start of each UTC
			// day.
			var today = DateTime.UtcNow.Date;

			var alertInstanceIds = triggeredAlerts.Select(ta => ta.AlertInstance.Id);
			var quotaState =
				await _alertService.GetNumberOfTimesAlertInstancesExecuted(alertInstanceIds, today);

			var trimmedAlerts = new List<TriggeredAlerts>();
			foreach (var ta in triggeredAlerts)
			{
				var numberOfSentAlerts = quotaState.GetNumberOfTimesAlertMailWasSent(ta.AlertInstance.Id);

				var throttle = ta.AlertInstance.MailThrottleConfiguration;
				// A null throttle means no limit. With a maximum of 5, an alert already sent 4
				// times today is kept and one sent 5 times is dropped.
				if (throttle == null || numberOfSentAlerts < throttle.MaxNumberOfEventsInTimeSpan)
				{
					trimmedAlerts.Add(ta);
				}
			}

			return trimmedAlerts;
		}

		public async Task<List<TriggeredAlertMailInfo>> CreateAlertMailInfos(Guid tenantGuid,
			List<TriggeredAlerts> triggeredAlerts,
			IEnumerable<NewAlertHistoryResultEntry> newAlertHistoryEntries)
		{
			var historyEntriesDict = new Dictionary<int, Guid>();
			// If an instance appears twice, the later history id overwrites the earlier one.
			newAlertHistoryEntries.ForEach(nah => { historyEntriesDict[nah.AlertInstanceId] = nah.AlertHistoryId; });

			var result = new List<TriggeredAlertMailInfo>();

			var emailSettings = await _settingsService.GetEmailSettings(tenantGuid);

			// Only alerts with a new history entry get a mail. The template shows at most three
			// details while TotalAlertHitCount counts all of them, so 7 details show 3 with a
			// total of 7.
			foreach (var triggeredAlert in triggeredAlerts)
				if (historyEntriesDict.ContainsKey(triggeredAlert.AlertInstance.Id))
					result.Add(new TriggeredAlertMailInfo
					{
						AlertInstance = triggeredAlert.AlertInstance,
						Subject = "Alert: " + triggeredAlert.AlertName,
						MailTemplate = new AlertsEmailTemplate(new AlertsEmailTemplateData
						{
							Details = triggeredAlert.Details.Take(3).ToList(),
							TotalAlertHitCount = triggeredAlert.Details.Count(),
							AlertInstanceId = historyEntriesDict[triggeredAlert.AlertInstance.Id],
							AlertType = triggeredAlert.AlertName,
							TenantGuid = tenantGuid,
							LogoUrl = emailSettings?.LogoUrl
						})
					});

			return result;
		}
	}
}
