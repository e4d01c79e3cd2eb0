/*
 * Recipient entry wrapping an EmailAddress, one per item in Message.ToRecipients.
 */
namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class ToRecipient
    {
        public EmailAddress EmailAddress { get; set; }
    }
}
