/*
 * Pairs an attachment name with its content stream.
 */
using System.IO;

namespace MivaVex.SecurityManager.Base.Email
{
    public class EmailAttachment
    {
        public string Name { get; set; }
        public Stream Attachment { get; set; }

        /// <summary>
        /// Stores the stream reference as given and does not rewind or dispose it, so the caller
        /// controls its position and lifetime.
        /// </summary>
        public EmailAttachment(string name, Stream attachment)
        {
            Name = name;
            Attachment = attachment;
        }
    }
}
