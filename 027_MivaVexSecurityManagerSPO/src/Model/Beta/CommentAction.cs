using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type CommentAction.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class CommentAction
    {
        /// <summary>
        /// Gets or sets IsReply.
        /// Indicates whether the event was a new comment on the document or a reply to an existing comment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "isReply" , Required = Required.Default)]
        public bool? IsReply { get; set; }
        
        /// <summary>
        /// Gets or sets ParentAuthor.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "parentAuthor" , Required = Required.Default)]
        public IdentitySet ParentAuthor { get; set; }
        
        /// <summary>
        /// Gets or sets Participants.
        /// The set of users participating in the conversation. This collection contains only users, and will not include groups.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "participants" , Required = Required.Default)]
        public IEnumerable<IdentitySet> Participants { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
