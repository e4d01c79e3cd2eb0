/*
 * Data types for group memberships and fetched group properties, plus helpers that build
 * claims-style identifiers and pull ids out of Teams URLs. Membership entries get their group
 * identifier from O365ModelHelper. That identifier gains an owner suffix only for unified groups.
 * UnifiedGroupFetchResult indexes fetched groups by id for case-insensitive lookups.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Model
{
  public class SecurityGroupMemberships
  {
    public Guid GroupObjectID { get; set; }
    public string MemberGroupName { get; set; }
    public string OwnerGroupName { get; set; }
  }

  public class UnifiedGroupFetchResult
  {
    public IEnumerable<int> GroupsWithChangedOwnership { get; }
    public Dictionary<string, SPO.Graph.IMsGraphGroup> NewGroupProperties { get; }

    public UnifiedGroupFetchResult(
      IEnumerable<int> groupsWithChangedOwnership,
      IEnumerable<SPO.Graph.IMsGraphGroup> newGroupProperties
    )
    {
      this.GroupsWithChangedOwnership = groupsWithChangedOwnership;
      // The comparer ignores case, so a lookup by Guid.ToString(), which is lowercase, still finds
      // ids stored in uppercase. Groups with a null or empty Id are skipped, and a later group
      // with the same id replaces an earlier one.
      this.NewGroupProperties = new Dictionary<string, SPO.Graph.IMsGraphGroup>(StringComparer.OrdinalIgnoreCase);
      if (newGroupProperties != null)
      {
        foreach (var msGraphGroup in newGroupProperties)
        {
          if (!string.IsNullOrEmpty(msGraphGroup.Id))
          {
            this.NewGroupProperties[msGraphGroup.Id] = msGraphGroup;
          }
        }
      }
    }
    /// <summary>
    /// Returns null when no fetched group has this id.
    /// </summary>
    public string GetNewGroupName(Guid groupId)
    {

      if (this.NewGroupProperties.ContainsKey(groupId.ToString()))
      {
        return this.NewGroupProperties[groupId.ToString()].DisplayName;
      }

      return null;
    }
  }
  public class GroupMemberships
  {
    public static GroupMemberships GetEmptyGroupMembership(SPO.Graph.IMsGraphGroup parentGroup, bool isOwner)
    {
      return new GroupMemberships
      {
        GroupIdentifier = O365ModelHelper.GetSecurityGroupIdentifier(parentGroup, isOwner)
      };
    }
    /// <summary>
    /// Kept private so that entries holding only a group identifier are created through
    /// GetEmptyGroupMembership.
    /// </summary>
    private GroupMemberships()
    {

    }
    public GroupMemberships(SPO.Graph.IMsGraphGroup parentGroup, SPO.Graph.GroupSimpleMember user, bool isOwner)
    {
      // For a member that is not an AAD group, the id is parsed as a Guid and Guid.Parse throws if
      // it is not one; only when the id is empty is the user principal name used. AAD group
      // members are instead stored under their claims identifier as login name.
      if (!user.IsAadGroupType())
      {
        if (!string.IsNullOrEmpty(user.Id))
          this.MemberID = Guid.Parse(user.Id);
        else
          this.MemberLoginName = user.UserPrincipalName;
      }
      else
      {
        this.MemberLoginName = O365ModelHelper.GetSecurityGroupIdentifier(user);
      }

      this.GroupIdentifier = O365ModelHelper.GetSecurityGroupIdentifier(parentGroup, isOwner);
    }
    public string GroupIdentifier { get; set; }
    public string MemberLoginName { get; set; }
    public Guid? MemberID { get; set; }
  }

  public static class O365ModelHelper
  {
    public static string GetSecurityGroupIdentifier(SPO.Graph.IMsGraphGroup group, bool isOwner)
    {
      bool isUnifiedGroup = SPO.Graph.MSGraphGroupHelpers.IsUnifiedGroup(group);

      var identifier = O365Utils.GetNameWithClaimsForPrincipal(group.Id, isUnifiedGroup ? PrincipalTypeEnum.UnifiedGroup : PrincipalTypeEnum.SecurityGroup);
      // Only unified groups get the "_o" suffix for owners. For a security group, isOwner does not
      // change the identifier.
      return isUnifiedGroup
        ? identifier + (isOwner ? "_o" : string.Empty)
        : identifier;
    }

    public static string ExtractTeamAuditGuidFromWebUrl(SPO.Graph.IMsGraphGroup group)
    {
      if (group.ContainsTeamData() && group?.TeamPageUrl != null)
      {
        // The greedy capture takes everything between "/l/team/" and the last "/conversations",
        // and the result is URL-decoded. For example, ".../l/team/19%3Aabc/conversations?x" yields
        // "19:abc". A URL that does not match gives an empty string.
        var teamId = new System.Text.RegularExpressions.Regex(
          @"https:\/\/teams\.microsoft\.com\/l\/team\/(.*)\/conversations",
          System.Text.RegularExpressions.RegexOptions.IgnoreCase)
          .Match(group.TeamPageUrl);
        var ret = teamId.Success ? teamId.Groups[1].Value : "";
        return ret == null ? null : System.Uri.UnescapeDataString(ret);
      }
      return null;
    }

    public static string ExtractChannelGuidFromWebUrl(string webUrl)
    {
      // The greedy capture runs up to the last slash after "/l/channel/" and is returned without
      // URL decoding. A URL that does not match gives an empty string.
      var res = new System.Text.RegularExpressions.Regex(
        @"https:\/\/teams\.microsoft\.com\/l\/channel\/(.*)\/",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase)
          .Match(webUrl);

      if (!res.Success)
      {
        return "";
      }

      return res.Groups[1].Value;
    }

    public static string GetSecurityGroupIdentifier(SPO.Graph.GroupSimpleMember group)
    {
      return O365Utils.GetNameWithClaimsForPrincipal(group.Id, PrincipalTypeEnum.SecurityGroup);
    }
  }
}
