/*
 * Item shape from the CSOM ProcessQuery response, where role assignments arrive wrapped in a
 * collection object rather than as a plain array.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Model.MivaVex.SecurityManager.Model.JSon.CSOM
{
    public class DeserializedListItem : IDeserializedListItem
    {
        /// <summary>
        /// Unwraps the collection for the interface, giving null when no role assignments were
        /// returned.
        /// </summary>
        IEnumerable<IDeserializedRoleAssignment> IDeserializedListItem.RoleAssignments
        {
            get
            {
                if (this.RoleAssignments != null)
                    return this.RoleAssignments.Items;

                return null;
            }
        }
        
        public DeserializedRoleAssignmentCollection RoleAssignments { get; set; }
        public bool HasUniqueRoleAssignments { get; set; }
        public string DisplayName { get; set; }
        public Int32 FileSystemObjectType { get; set; }
        public Int32 ID { get; set; }
        public String Title { get; set; }
        public String FileRef { get; set; }
        public String FileLeafRef { get; set; }
        public String EncodedAbsUrl { get; set; }
        public Guid UniqueId { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        /// <summary>
        /// TabName and BaseName are bound by JSON name to prefixed properties; they stay null when
        /// the request did not ask for them.
        /// </summary>
        [JsonProperty("TabName")]
        public string Field_TabName { get; set; }
        [JsonProperty("BaseName")]
        public string Field_BaseName { get; set; }
    }
}
