/*
 * Creates email senders for a tenant: a queueing sender that writes requests to the database, or a
 * direct sender matching the tenant's configured mode. The injected repositories and services are
 * handed to each sender it builds. Lookups that are asynchronous are waited on synchronously, so
 * the factory methods return senders directly.
 */
using System;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Email
{
    public class EmailSenderFactory: IEmailSenderFactory
    {
        private readonly ISettingsService _settingsService;
        private readonly IEmailRepository _emailRepository;
        private readonly ITenantService _tenantService;
        private readonly IFileStorageRepository _fileStorageRepository;
        private readonly IEmailTemplateProvider _emailTemplateProvider;

        public EmailSenderFactory(
            ISettingsService settingsService,
            IEmailRepository emailRepository,
            ITenantService tenantService,
            IFileStorageRepository fileStorageRepository,
            IEmailTemplateProvider emailTemplateProvider)
        {
            _settingsService = settingsService;
            _emailRepository = emailRepository;
            _tenantService = tenantService;
            _fileStorageRepository = fileStorageRepository;
            _emailTemplateProvider = emailTemplateProvider;
        }

        public IEmailSender CreateDatabaseEmailSender(Guid tenantGuid)
        {
            return new DatabaseEmailSender(_emailRepository, _tenantService, tenantGuid);
        }

        /// <summary>
        /// Maps the numeric database id to the tenant Guid first, blocking on that lookup before
        /// the sender is built.
        /// </summary>
        public IEmailSender CreateDatabaseEmailSender(int tenantId)
        {
            return new DatabaseEmailSender(_emailRepository, _tenantService, _tenantService.GetTenantByDatabaseId(tenantId).GetAwaiter().GetResult().TenantId);
        }

        /// <summary>
        /// Passing testEmailSettings bypasses the stored settings entirely, letting a caller try a
        /// configuration before it is saved.
        /// </summary>
        public IEmailSender CreateConcreteEmailSender(Guid tenantGuid, EmailSettingsDto testEmailSettings = default)
        {
            var emailSettings = testEmailSettings ?? _settingsService.GetEmailSettings(tenantGuid).GetAwaiter().GetResult();

            // Only Exchange and SMTP produce a sender; the Exchange sender also receives the
            // tenant Guid, the SMTP sender does not.
            switch (emailSettings?.SelectedEmailMode)
            {
                case EmailModeEnum.Exchange:
                    return new ExchangeEmailSender(tenantGuid, emailSettings, _fileStorageRepository, _emailTemplateProvider);
                case EmailModeEnum.Smtp:
                    return new SmtpEmailSender(emailSettings, _fileStorageRepository, _emailTemplateProvider);
            }

            // Reached when the settings are null or name any other mode.
            throw new ArgumentOutOfRangeException();
        }
    }
}
