using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Linq;

namespace MivaVex.SecurityManager.Base.DTO.Policies.Actions
{
    /// <summary>
    /// Policy vote data for groups and teams policies
    /// </summary>
    [TypeScript]
    public class OrphanedPolicyVoteActionDTO : PolicyBaseActionDTO
    {
        #region static properties

        /// <summary>
        /// Used for writing. TypeNameHandling.All embeds type names in the JSON, and null
        /// properties are left out.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.All,
            Formatting = Formatting.None
        };

        /// <summary>
        /// Used for reading. TypeNameHandling.None ignores embedded type names, so stored JSON
        /// written with _jsonSettings is read as plain OrphanedPolicyVoteActionDTO data.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonReadSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Formatting = Formatting.None
        };

        #endregion


        /// <summary>
        /// Type of voting
        /// </summary>
        public OrphanedGroupsAndTeamsVoteActionTypeEnum VoteType { get; set; }

        /// <summary>
        /// For vode type existing member
        /// </summary>
        [TypeScriptIsNullable]
        public int? VoteForExistingMemberId { get; set; }

        /// <summary>
        /// For vode type existing member
        /// </summary>
        [TypeScriptIsNullable]
        public string VoteForExistingMemberDisplayName { get; set; }

        /// <summary>
        /// For vode type new owner peeple picker principal dto can be new owner
        /// </summary>
        [TypeScriptIsNullable]
        public PeoplePickerPrincipalDTO VoteForNewOwner { get; set; }

        /// <summary>
        /// Return the vote object from its Json configuration
        /// </summary>
        /// <param name="jsonConfiguration"></param>
        /// <returns></returns>
        public static OrphanedPolicyVoteActionDTO GetVoteFromJson(string jsonConfiguration)
        {
            // A null or empty configuration yields null instead of a deserialization error.
            // Callers must handle a null vote.
            if (string.IsNullOrEmpty(jsonConfiguration))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<OrphanedPolicyVoteActionDTO>(jsonConfiguration, _jsonReadSettings);
        }
        /// <summary>
        /// Get json string from vote object
        /// </summary>
        /// <returns></returns>
        public string ConvertVoteToJson()
        {
            // Output carries type names, which GetVoteFromJson does not use when reading it back.
            return JsonConvert.SerializeObject(this, _jsonSettings);
        }
    }
}
