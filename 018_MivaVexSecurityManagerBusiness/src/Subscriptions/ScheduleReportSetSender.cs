/*
 * Delivers one subscription's exported report set by e-mail, to a SharePoint document library, or
 * both. The e-mail branch gets the tenant GUID to build a database-backed sender and loads the
 * tenant's e-mail settings for the logo. It then turns the stored receiver IDs into principals and
 * their addresses and sends the message. The SharePoint branch then passes the same exported list
 * to a DocumentLibraryFileManager built from the injected repositories.
 */
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.BusinessLogic;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates.ScheduledReports;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.FileManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Subscriptions
{
    public class ScheduleReportSetSender : IScheduleReportSetSender
    {
        private readonly IEmailSenderFactory _emailSenderFactory;
        private readonly ITenantRepository _tenantRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ISettingsService _settingsService;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IFileStorageRepository _fileStorageRepository;

        public ScheduleReportSetSender(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IEmailSenderFactory emailSenderFactory, ISettingsService settingsService, IPrincipalRepository principalRepository, IFileStorageRepository fileStorageRepository)
        {
            _tenantRepository = tenantRepository;
            _emailSenderFactory = emailSenderFactory;
            _sitesRepository = sitesRepository;
            _settingsService = settingsService;
            _principalRepository = principalRepository;
            _fileStorageRepository = fileStorageRepository;
        }

        /// <summary>
        /// E-mail and SharePoint delivery are independent; a subscription may use either, both or
        /// neither, and e-mail always goes first. E-mail without receivers is not sent.
        /// </summary>
        public async Task SendReportSetAsync(SubscriptionInfo subscription, List<ExportedReportSetDTO> exportedScheduleReports)
        {
            // A null receiver list skips e-mail even when SendToEmail is set; an empty string is
            // not null and still goes on to the parsing below.
            if (subscription.SendToEmail && subscription.EmailReceiversList != null)
            {
                var tenantGuid = await _tenantRepository.GetTenantGuid(subscription.TenantID);
                var emailSender = _emailSenderFactory.CreateDatabaseEmailSender(tenantGuid);
                var emailSettings = await _settingsService.GetEmailSettings(subscription.TenantID);
                // Example: "3;7" becomes [3, 7]. An empty or non-numeric entry, such as the one
                // left by a trailing ';', makes int.Parse throw, which ends the method before the
                // SharePoint step.
                var receiversId = subscription.EmailReceiversList.Split(';').Select(int.Parse).ToList();
                var receivers = await _principalRepository.GetAllPrincipals(subscription.TenantID, receiversId, CancellationToken.None);
                // Only the Email of each returned principal is used, joined back into one
                // ';'-separated string for SendTo.
                string emailReceivers = string.Join(";", receivers.Select(x => x.Email));

                // The template gets every exported report, failed ones included, while
                // AttachmentData keeps only those with ExportStatus Success, so only successful
                // exports are attached.
                await emailSender.SendEmailAsync(new MessageDataDTO
                {
                    SendTo = emailReceivers,
                    Subject = subscription.Name,
                    EmailTemplate = new ScheduledReportTemplate(new ScheduledReportTemplateData { Subscription = subscription, ReportSetData = exportedScheduleReports, LogoUrl = emailSettings.LogoUrl }),
                    AttachmentData = exportedScheduleReports.Where(t => t.ExportStatus == ReportStateEnum.Success).ToList()
                }, EmailPriorityEnum.Normal);
            }
            // Runs only after the e-mail send has completed; an exception in the e-mail branch
            // propagates and this upload never runs.
            if (subscription.SendToSharePoint)
            {
                // Created on each call from the injected repositories rather than injected itself.
                var documentLibraryFileManager = new DocumentLibraryFileManager(_tenantRepository, _sitesRepository, _fileStorageRepository);
                await documentLibraryFileManager.UploadDocumentSet(subscription, exportedScheduleReports);
            }
        }
    }
}
