using System;
using Newtonsoft.Json;
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Model.Beta
{
    /// <summary>
    /// The BaseItemVersion class.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseItemVersion : Microsoft.Graph.Entity
    {
        /// <summary>
        /// The protected internal constructor limits creation to this assembly, derived types and
        /// the serializer.
        /// </summary>
        protected internal BaseItemVersion()
        {
        }

        /// <summary>
        /// Gets or sets the lastModifiedBy.
        /// Identity of the user who last modified the version.
        /// </summary>
        [JsonProperty(PropertyName="lastModifiedBy", Required=Newtonsoft.Json.Required.Default, NullValueHandling=NullValueHandling.Ignore)]
        public Microsoft.Graph.IdentitySet LastModifiedBy { get; set; }
        /// <summary>
        /// Gets or sets the lastModifiedDateTime.
        /// Date and time the version was last modified.
        /// </summary>
        [JsonProperty(PropertyName="lastModifiedDateTime", Required=Newtonsoft.Json.Required.Default, NullValueHandling=NullValueHandling.Ignore)]
        public System.DateTimeOffset? LastModifiedDateTime { get; set; }
        /// <summary>
        /// Gets or sets the publication.
        /// If the current version is published, this property is included in the response, providing the date and time the version was published and the user who published the version.
        /// </summary>
        [JsonProperty(PropertyName="publication", Required=Newtonsoft.Json.Required.Default, NullValueHandling=NullValueHandling.Ignore)]
        public PublicationFacet Publication { get; set; }
    }
}
