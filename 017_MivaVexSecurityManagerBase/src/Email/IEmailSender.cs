/*
 * Sends email asynchronously, either as one message with a priority or as a batch of requests.
 */
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;

namespace MivaVex.SecurityManager.Base.Email
{
    public interface IEmailSender
    {
     
        /// <summary>
        /// Priority defaults to Normal when the caller omits it.
        /// </summary>
        Task SendEmailAsync(MessageDataDTO messageData, EmailPriorityEnum priority = EmailPriorityEnum.Normal);

        Task SendEmailsAsync(List<EmailRequestDTO> emailRequests);

    }
}
