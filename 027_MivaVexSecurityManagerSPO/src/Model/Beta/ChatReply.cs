using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ChatReply.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChatReply : Entity
    {
        
    }
}
