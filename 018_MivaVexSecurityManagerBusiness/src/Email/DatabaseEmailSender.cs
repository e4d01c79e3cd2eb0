/*
 * Queues outgoing email by writing requests to the email repository instead of sending them. Each
 * single message is tagged with the tenant's database id, looked up through the tenant service
 * from the Guid given at construction, and with the current UTC time and a priority. Batch
 * requests go to the repository as they are.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Email
{
    public class DatabaseEmailSender: IEmailSender
    {
        private readonly IEmailRepository _emailRepository;
        private readonly ITenantService _tenantService;

        private readonly Guid _tenantGuid;

        public DatabaseEmailSender(IEmailRepository emailRepository, ITenantService tenantService, Guid tenantGuid)
        {
            _emailRepository = emailRepository;
            _tenantService = tenantService;
            _tenantGuid = tenantGuid;
        }

        /// <summary>
        /// The returned task is the repository insert, so the message only counts as queued once
        /// that task completes; a repository failure surfaces through it.
        /// </summary>
        public Task SendEmailAsync(MessageDataDTO messageData, EmailPriorityEnum priority = EmailPriorityEnum.normal)
        {
            // Resolved on every call from cached tenant info rather than stored, so one sender
            // instance follows whatever database id the cache holds.
            var dbId = _tenantService.GetTenantCachedInfo(_tenantGuid).DatabaseId;

            var emailRequestDto = new EmailRequestDTO(dbId, messageData, DateTime.UtcNow, priority);

            return _emailRepository.InsertEmailRequest(emailRequestDto);
        }

        /// <summary>
        /// Requests are passed through unchanged, so callers must already have set the database id,
        /// timestamp and priority on each one.
        /// </summary>
        public Task SendEmailsAsync(List<EmailRequestDTO> emailRequests) => _emailRepository.InsertEmailRequests(emailRequests);
    }
}
