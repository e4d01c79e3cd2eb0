/*
 * Describes one group member as deserialized from JSON, including its OData type, which tells
 * nested groups apart from other members.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class GroupSimpleMember
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string UserType { get; set; }
        public string UserPrincipalName { get; set; }
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty(@"@odata.type")]
        public string Type { get; set; }

        /// <summary>
        /// A null Type compares as not equal, so this returns false.
        /// </summary>
        public bool IsAadGroupType() => string.Compare(Type, "#microsoft.graph.group", StringComparison.OrdinalIgnoreCase) == 0;
    }
}
