/*
 * Emails a tenant's administrators when either the auto-discover or the user sync worker reports
 * issues, at most once every seven days per tenant. Execute walks all tenants synchronously. For a
 * tenant with a broken worker, it requires valid email settings and reads the time of the last
 * alert. When seven or more days have passed, it gathers the members of role 1 that have an email
 * address. sendEmail builds the alert from the tenant's status fields, and the last-alert time is
 * then saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class SyncWorkersDiagnosticsJob : IJob
    {
        #region Fields

        private readonly ITenantService _tenantService;
        private readonly ITenantOptionsService _tenantOptionsService;
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISettingsService _settingsService;

        #endregion

        #region Ctors

        public SyncWorkersDiagnosticsJob(ITenantService tenantService,
            ITenantOptionsService tenantOptionsService,
            IPointRolesService pointRolesService,
            ISettingsService settingsService,
            IEmailSenderFactory emailSenderFactory)
        {
            _tenantService = tenantService;
            _tenantOptionsService = tenantOptionsService;
            _emailSenderFactory = emailSenderFactory;
            _pointRolesService = pointRolesService;
            _settingsService = settingsService;
        }

        #endregion

        #region Public methods

        public void Execute()
        {
            List<TenantInfo> allTenants = _tenantService.GetAllBaseInfo().GetAwaiter().GetResult();

            foreach (TenantInfo tenantInfo in allTenants)
            {
                //check if any of users or auto discover that are configured, are broken
                bool anyWorkerBroken =
                    (tenantInfo.AutoDiscoverSyncWorkerStatus == SyncWorkerStatusEnum.Issues ||
                    tenantInfo.UserSyncWorkerStatus == SyncWorkerStatusEnum.Issues);

                if (anyWorkerBroken)
                {
                    //if at least one is broken, send an email if email setting is set (to alert admins)
                    EmailSettingsDto emailSettings = _settingsService.GetEmailSettings(tenantInfo.TenantId).GetAwaiter().GetResult();

                    // Tenants without valid email settings get no alert and keep their last-alert
                    // time, so they are checked again on the next run.
                    if (EmailSettingsDto.IsValid(emailSettings))
                    {
                        //check if email was sent
                        var daysBetween = 7;

                        var lastEmailSentTime = _tenantOptionsService.GetOption_DateTime(TenantOptionIDEnum.LastSyncNotWorkingEmailSentTime, tenantInfo.DatabaseId).GetAwaiter().GetResult();
                        //check if it is nearly 7 days passed since the last alert sent
                        if (!((DateTime.UtcNow - lastEmailSentTime.ToUniversalTime()).TotalDays < daysBetween))
                        {
                            Dictionary<int, List<PrincipalInfo>> roleMemberDictionary = _pointRolesService.GetRoleMembers(new List<int> { 1 }, tenantInfo.DatabaseId).GetAwaiter().GetResult();
                            var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenantInfo.TenantId);

                            //if there are failures, we will alert Administrators
                            if (roleMemberDictionary.Any() && roleMemberDictionary.ContainsKey(1))
                            {
                                var administrators = roleMemberDictionary[1].Where(u => !string.IsNullOrEmpty(u.Email)).ToList();

                                if (administrators.Any())
                                {
                                    // All recipient addresses are joined into one
                                    // semicolon-separated string, so a single message goes to
                                    // every member.
                                    var emailToSendAlertTo = string.Join(";", administrators.Select(x => x.Email));
                                    // The send is awaited before the timestamp is updated. If it
                                    // throws, the time is not saved and the exception leaves
                                    // Execute, skipping any remaining tenants.
                                    sendEmail(tenantInfo, emailSender, emailToSendAlertTo).GetAwaiter().GetResult();

                                    //update email sent time
                                    _tenantOptionsService.UpdateOption(TenantOptionIDEnum.LastSyncNotWorkingEmailSentTime, tenantInfo.DatabaseId, DateTime.UtcNow);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a SyncNotWorkingTemplate that flags which worker has issues and gives each
        /// worker's last successful sync time. It wraps the template with the recipients and a
        /// subject prefixed by the application name, and sends it at normal priority.
        /// </summary>
        private async Task sendEmail(TenantInfo tenantInfo, Base.Email.IEmailSender emailSender, string emailToSendAlertTo)
        {
            SyncNotWorkingTemplate emailTemplate = new SyncNotWorkingTemplate
            {
                IsAutoDiscoverBroken = (tenantInfo.AutoDiscoverSyncWorkerStatus == SyncWorkerStatusEnum.Issues),
                LastSuccessfulAutoDiscoverTime = tenantInfo.AutoDiscoverLastSuccessfulSyncExecutedOn,
                IsUserSyncBroken = tenantInfo.UserSyncWorkerStatus == SyncWorkerStatusEnum.Issues,
                LastSuccessfulUserSyncTime = tenantInfo.UsersLastSuccessfulSyncExecutedOn,
                LinkToMivaVexSupport = AppLinks.CONTACT_US_URL
            };
            Base.DTO.Email.MessageDataDTO messageData = new Base.DTO.Email.MessageDataDTO(
                emailToSendAlertTo, $"{AppConstants.ApplicationName}: Unable to sync data", emailTemplate);
            await emailSender.SendEmailAsync(messageData, EmailPriorityEnum.Normal);
        }

        #endregion
    }
}
