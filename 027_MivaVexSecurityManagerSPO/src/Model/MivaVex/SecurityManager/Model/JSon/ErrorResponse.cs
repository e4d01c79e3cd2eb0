/*
 * Wraps the odata.error object of a failed REST response for logging.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class ErrorResponse
    {
        [JsonProperty("odata.error")]
        public OdataError Error { get; set; }
    }
}
