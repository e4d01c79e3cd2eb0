/*
 * Outgoing mail content with subject, body, recipient list and attachments, wrapped by
 * MessageRequest.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class Message
    {
        public string Subject { get; set; }
        public Body Body { get; set; }
        public List<ToRecipient> ToRecipients { get; set; }
        public List<Attachment> Attachments { get; set; }
    }
}
