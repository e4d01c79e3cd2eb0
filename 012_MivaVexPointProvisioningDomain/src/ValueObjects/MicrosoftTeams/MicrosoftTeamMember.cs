/*
 * Value object for one team member: a non-empty user GUID plus the role names that MicrosoftTeam
 * checks for "owner". The single-argument constructor gives an empty role list, and the JSON
 * constructor accepts roles as supplied.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams
{
    public class
        MicrosoftTeamMember: ValueObject
    {

        public List<string> Roles { get; private set; }

        public Guid UserId { get; private set; }

        public MicrosoftTeamMember(Guid userId) : this(userId, new List<string>())
        {
            
        }

        [JsonConstructor]
        public MicrosoftTeamMember(Guid userId, List<string> roles)
        {
            // Guid.Empty is rejected, so each member refers to a concrete user id.
            if (userId == Guid.Empty) throw new ArgumentException("User must have GUID");
            UserId = userId;
            Roles = roles;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return UserId;
            yield return Roles;
        }
    }
}
