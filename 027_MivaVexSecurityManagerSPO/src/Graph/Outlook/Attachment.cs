/*
 * Outlook file-attachment payload. The constructor presets the serialized @odata.type, so every
 * new attachment is marked as a file attachment.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Graph.Outlook
{
    public class Attachment
    {
        public Attachment()
        {
            Type = "#Microsoft.OutlookServices.FileAttachment";
        }

        [JsonProperty(PropertyName = "@odata.type")]
        public string Type { get; set; }
        public string Name { get; set; }
        public string ContentBytes { get; set; }
    }
}
