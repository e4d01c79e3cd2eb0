/*
 * Address wrapper nested inside ToRecipient in outgoing message payloads.
 */
namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class EmailAddress
    {
        public string Address { get; set; }
    }
}
