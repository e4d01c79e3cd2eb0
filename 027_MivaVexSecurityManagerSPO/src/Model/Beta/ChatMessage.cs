using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ChatMessage.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChatMessage : Entity
    {
        
    }
}
