/*
 * Top-level send request pairing a Message with whether to save it to sent items.
 */
namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class MessageRequest
    {
        public Message Message { get; set; }
        public bool SaveToSentItems { get; set; }
    }
}
