using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ItemActionSet.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(DerivedTypeConverter))]
    public class ItemActionSet
    {
        /// <summary>
        /// Gets or sets Comment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "comment" , Required = Required.Default)]
        public CommentAction Comment { get; set; }
        
        /// <summary>
        /// Gets or sets Create.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "create" , Required = Required.Default)]
        public CreateAction Create { get; set; }
        
        /// <summary>
        /// Gets or sets Delete.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "delete" , Required = Required.Default)]
        public DeleteAction Delete { get; set; }
        
        /// <summary>
        /// Gets or sets Edit.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "edit" , Required = Required.Default)]
        public EditAction Edit { get; set; }
        
        /// <summary>
        /// Gets or sets Mention.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "mention" , Required = Required.Default)]
        public MentionAction Mention { get; set; }
        
        /// <summary>
        /// Gets or sets Move.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "move" , Required = Required.Default)]
        public MoveAction Move { get; set; }
        
        /// <summary>
        /// Gets or sets Rename.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "rename" , Required = Required.Default)]
        public RenameAction Rename { get; set; }
        
        /// <summary>
        /// Gets or sets Restore.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "restore" , Required = Required.Default)]
        public RestoreAction Restore { get; set; }
        
        /// <summary>
        /// Gets or sets Share.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "share" , Required = Required.Default)]
        public ShareAction Share { get; set; }
        
        /// <summary>
        /// Gets or sets Version.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "version" , Required = Required.Default)]
        public VersionAction Version { get; set; }
        
        /// <summary>
        /// Gets or sets AdditionalData.
        /// </summary>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
        
    }
}
