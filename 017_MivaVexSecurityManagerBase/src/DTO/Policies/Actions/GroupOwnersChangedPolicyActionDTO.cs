using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.Helpers.Constants;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Policies.Actions
{
    /// <summary>
    /// Owner change request for a group. Members to promote and owners to demote are referenced by
    /// principal id, while new owners come from the people picker.
    /// </summary>
    [TypeScript]
    public class GroupOwnersChangedPolicyActionDTO : PolicyBaseActionDTO
    {
        #region Properties

        /// <summary>
        /// List of members that will be promoted to owners
        /// </summary>
        [TypeScriptIsNullable]
        public List<int> MembersToPromoteToOwners { get; set; }

        /// <summary>
        /// List of owners that will be changed to members
        /// </summary>
        [TypeScriptIsNullable]
        public List<int> OwnersToChangeToMembers { get; set; }

        /// <summary>
        /// List of new owners that will be added to the group
        /// </summary>
        [TypeScriptIsNullable]
        public List<PeoplePickerPrincipalDTO> NewOwners { get; set; }


        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public GroupOwnersChangedPolicyActionDTO()
        {
            // All three lists start empty rather than null, so a request that leaves one out still
            // enumerates safely.
            MembersToPromoteToOwners = new List<int>();
            OwnersToChangeToMembers = new List<int>();
            NewOwners = new List<PeoplePickerPrincipalDTO>();
        }
    }
}
