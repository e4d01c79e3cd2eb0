/*
 * Builds a string key for a vote so that votes with the same choice compare and hash alike, using
 * the vote type alone or the type plus the member or proposed owner voted for; equality and
 * hashing depend on Id only.
 */
using MivaVex.SecurityManager.Base.DTO.Policies.Flow;
using MivaVex.SecurityManager.Base.Enums.Policies;
using System;

namespace MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports
{
	class VotingKey : IEquatable<VotingKey>
	{
		public string Id { get; private set; }

		public VotingKey(OrphanedGroupsAndTeamsVoteActionTypeEnum voteType)
		{
			this.Id = $"{voteType}";
		}

		/// <summary>
		/// A KeepInGroup vote appends the existing member id, and ProposeNewOwner appends the new
		/// owner's Id or, when that is null, its DisplayId, so two votes for the same person yield
		/// one Id.
		/// </summary>
		public VotingKey(PolicyViolationTimelineVoteDTO dtoData)
		{
			switch (dtoData.VoteType)
			{
				case OrphanedGroupsAndTeamsVoteActionTypeEnum.KeepInGroup:
					this.Id = $"{dtoData.VoteType}\\{dtoData.VoteForExistingMemberId}";
					break;

				case OrphanedGroupsAndTeamsVoteActionTypeEnum.ProposeNewOwner:
					this.Id = $"{dtoData.VoteType}\\{dtoData.VoteForNewOwner?.Id ?? dtoData.VoteForNewOwner?.DisplayId}";
					break;

				// These types carry no target, so the key matches the one from the enum-only
				// constructor.
				case OrphanedGroupsAndTeamsVoteActionTypeEnum.DeleteGroup:
				case OrphanedGroupsAndTeamsVoteActionTypeEnum.DoesNotMatter:
					this.Id = $"{dtoData.VoteType}";
					break;
				default:
					this.Id = $"{dtoData.VoteType}";
					break;
			}
		}

		#region Overrides

		public bool Equals(VotingKey other)
		{
			if (other == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, other))
			{
				return true;
			}

			return (this.Id == other.Id);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			// Requires the exact runtime type, so a derived instance never equals a base one.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return this.Equals((Reports.PolicyReports.OrphanedGroupsAndTeamsReports.VotingKey)obj);
		}

		public override int GetHashCode()
		{
			return this.Id.GetHashCode();
		}
		#endregion
	}
}
