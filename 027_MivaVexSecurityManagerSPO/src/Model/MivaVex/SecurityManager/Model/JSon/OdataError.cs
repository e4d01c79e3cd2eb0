/*
 * OData error body: an error code plus a message object whose Value holds the text.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class OdataError
    {
        public string Code { get; set; }
        public Message Message { get; set; }
    }
    public class Message
    {
        public string Value { get; set; }
    }
}
