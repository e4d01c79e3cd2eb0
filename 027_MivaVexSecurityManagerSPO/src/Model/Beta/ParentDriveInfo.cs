using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ParentDriveInfo.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ParentDriveInfo
    {
        /// <summary>
        /// Gets or sets DriveId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "driveId" , Required = Required.Default)]
        public string DriveId { get; set; }
        
    }
}
