/*
 * Item shape from the REST items endpoint, where role assignments arrive as a plain array exposed
 * directly through the interface.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon
{
    public class DeserializedListItem : IDeserializedListItem
    {
        IEnumerable<IDeserializedRoleAssignment> IDeserializedListItem.RoleAssignments
        {
            get
            {
                return this.RoleAssignments;
            }
        }

        public List<DeserializedRoleAssignment> RoleAssignments { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public string DisplayName { get; set; }
        public Int32 FileSystemObjectType { get; set; }
        /// <summary>
        /// Both Id and ID are declared; the REST item loader keys its dictionary by ID.
        /// </summary>
        public Int32 Id { get; set; }
        public Int32 ID { get; set; }

        public String Title { get; set; }
        public String FileRef { get; set; }
        public String FileLeafRef { get; set; }
        public String EncodedAbsUrl { get; set; }

        public Guid UniqueId { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        [JsonProperty("TabName")]
        public string Field_TabName { get; set; }
        /// <summary>
        /// BaseName and TabName map to prefixed properties and are filled only when the request
        /// selected them.
        /// </summary>
        [JsonProperty("BaseName")] 
        public string Field_BaseName { get; set; }

    }
}
