using System;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The type ItemActivity.
    /// Type representing an activity that took place on a OneDrive item or SharePoint list item.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemActivity : Entity
    {
        /// <summary>
        /// Gets or sets Action.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "action" , Required = Required.Default)]
        public ItemActionSet Action { get; set; }
        
        /// <summary>
        /// Gets or sets Actor.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "actor" , Required = Required.Default)]
        public IdentitySet Actor { get; set; }
        
        /// <summary>
        /// Gets or sets Times.
        /// Temporal properties associated with this activity.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "times" , Required = Required.Default)]
        public ItemActivityTimeSet Times { get; set; }
        
        /// <summary>
        /// Gets or sets DriveItem.
        /// Reference to an attached OneDrive item. Read-only.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "driveItem" , Required = Required.Default)]
        public DriveItem DriveItem { get; set; }
        
        /// <summary>
        /// Gets or sets ListItem.
        /// Reference to an attached SharePoint list item.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore , PropertyName = "listItem" , Required = Required.Default)]
        public ListItem ListItem { get; set; }
        
    }
}
