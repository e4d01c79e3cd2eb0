/*
 * Message body holding the content text and its content-type label.
 */
namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class Body
    {
        public string ContentType { get; set; }
        public string Content { get; set; }
    }
}
