using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type Channel.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Channel : Entity
    {

        /// <summary>
        /// Gets or sets DisplayName.
        /// The name of the channel as it will appear to the user in Microsoft teams.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "displayName" , Required = Required.Default)]
        public string DisplayName { get; set; }
        
        /// <summary>
        /// Gets or sets Description.
        /// Optional textual description for the channel.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "description" , Required = Required.Default)]
        public string Description { get; set; }
        
        /// <summary>
        /// Gets or sets ChatThreads.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "chatThreads" , Required = Required.Default)]
        public IEnumerable<ChatThread> ChatThreads { get; set; }
        
        /// <summary>
        /// Gets or sets Email.
        /// The email address for sending messages to the channel.
        /// Read-only.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "email" , Required = Required.Default)]
        public string Email { get; set; }
        
        /// <summary>
        /// Gets or sets WebUrl.
        /// A hyperlink that will go to the channel in Microsoft Teams.
        /// This is the URL that you get when you right-click a channel in Microsoft Teams and select Get link to channel.
        /// This URL should be treated as an opaque blob, and not parsed.
        /// Read-only.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "webUrl" , Required = Required.Default)]
        public string WebUrl { get; set; }
        
        /// <summary>
        /// Gets or sets Privacy.
        /// The type of privacy for Team Channel. 
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "membershipType" , Required = Required.Default)]
        public string Privacy { get; set; }
        
    }
}
