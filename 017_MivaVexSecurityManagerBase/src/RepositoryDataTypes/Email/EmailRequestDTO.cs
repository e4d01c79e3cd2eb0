/*
 * Email send request for a tenant, holding the message data, the request time and the priority.
 */
using System;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Email
{
    public class EmailRequestDTO
    {
        /// <summary>
        /// Private setter: neither constructor assigns Id, so it stays 0 after construction.
        /// </summary>
        public int Id { get; private set; }
        public int TenantId { get; set; }
        public MessageDataDTO MessageData { get; set; }
        public DateTime DateRequested { get; set; }
        public EmailPriorityEnum Priority { get; set; }

        public EmailRequestDTO() { }

        /// <summary>
        /// Priority defaults to Normal when omitted; the parameterless constructor leaves every
        /// property at its default.
        /// </summary>
        public EmailRequestDTO(int tenantId, MessageDataDTO messageData, DateTime dateRequested, EmailPriorityEnum priority = EmailPriorityEnum.Normal)
        {
            TenantId = tenantId;
            MessageData = messageData;
            DateRequested = dateRequested;
            Priority = priority;
        }
    }
}
