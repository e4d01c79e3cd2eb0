using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type FileFolder.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileFolder : Entity
    {
        /// <summary>
        /// Gets or sets Parent.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "parentReference" , Required = Required.Default)]
        public ParentDriveInfo Parent { get; set; }
        
        /// <summary>
        /// Gets or sets WebUrl.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "webUrl" , Required = Required.Default)]
        public string WebUrl { get; set; }
        
    }
}
