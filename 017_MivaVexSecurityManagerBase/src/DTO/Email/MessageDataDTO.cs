/*
 * Email message to send, with recipient, subject, template and attachments, built through either
 * the empty constructor or the full one.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.Enums.Documents;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Email
{
    public class MessageDataDTO
    {
        public MessageDataDTO()
        {
        }

        /// <summary>
        /// Attachments are null when omitted. AttachmentData is not set here and must be assigned
        /// separately.
        /// </summary>
        public MessageDataDTO(string sendTo, string subject, IEmailTemplate emailTemplate, IEnumerable<EmailAttachment> attachments = null)
        {
            SendTo = sendTo;
            Subject = subject;
            EmailTemplate = emailTemplate;
            EmailAttachments = attachments;
        }

        public string SendTo { get; set; }
        public string Subject { get; set; }
        public IEmailTemplate EmailTemplate { get; set; }
        public IEnumerable<EmailAttachment> EmailAttachments { get; set; }
        public IEnumerable<ExportedReportSetDTO> AttachmentData { get; set; }
    }
}
