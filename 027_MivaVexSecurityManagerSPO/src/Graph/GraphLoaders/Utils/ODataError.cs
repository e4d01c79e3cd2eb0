using Microsoft.Graph;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    /// <summary>
    /// The error of an OData error answer, {"error": {"code": ..., "message": ...}}; an answer
    /// that is not such JSON gives its text as the message.
    /// </summary>
    public class ODataError
    {
        public ODataError(string responseContent)
        {
            try
            {
                Error = JObject.Parse(responseContent)["error"]?.ToObject<Error>();
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
            }
            if (Error == null)
                Error = new Error { Message = responseContent };
        }

        public Error Error { get; }
    }
}
