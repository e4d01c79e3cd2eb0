using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ChatThread.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChatThread : Entity
    {
        /// <summary>
        /// Gets or sets RootMessage.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "rootMessage" , Required = Required.Default)]
        public ChatMessage RootMessage { get; set; }
        
    }
}
