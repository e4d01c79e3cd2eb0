/*
 * Shared base for email senders that deliver a message directly rather than queueing it. It holds
 * the email settings and template provider that a derived sender is given at construction and
 * leaves single-message delivery, SendEmailAsync, to that subclass. The batch entry point required
 * by IEmailSender is closed off here, so every sender deriving from this class rejects list sends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Business.Email
{
    /// <summary>
    /// Subclasses inherit the timeout constant and both readonly fields, so each sender instance is
    /// bound to the settings it was built with.
    /// </summary>
    public abstract class BaseConcreteEmailSender: IEmailSender
    {
        protected const int INT_EmailSendTimeout = 30; //Sets the timeout in 30 seconds 

        protected readonly EmailSettingsDto _emailSettings;
        protected readonly IEmailTemplateProvider _emailTemplateProvider;

        public abstract Task SendEmailAsync(MessageDataDTO messageData, EmailPriorityEnum priority = EmailPriorityEnum.normal);

        protected BaseConcreteEmailSender(EmailSettingsDto emailSettings, IEmailTemplateProvider emailTemplateProvider)
        {
            _emailSettings = emailSettings;
            _emailTemplateProvider = emailTemplateProvider;
        }

        /// <summary>
        /// Throws for every call, whatever the list holds, including null or empty; batch sending
        /// is only available through a sender that implements it separately.
        /// </summary>
        public Task SendEmailsAsync(List<EmailRequestDTO> emailRequests)
        {
            throw new NotImplementedException("Concrete email senders are not supposed to send list of emails at once, this feature is specific for DatabaseEmailSender");
        }
    }
}
