/*
 * Graph group with mail, security and visibility settings plus optional Teams data, owners and
 * members, channel count, deletion time and linked SharePoint site.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.Enums;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IMsGraphGroup
    {
        string DisplayName { get; set; }
        string Id { get; set; }
        IEnumerable<string> GroupTypes { get; set; }
        IEnumerable<string> CreationOptions { get; set; }
        string Mail { get; set; }
        bool? MailEnabled { get; set; }
        string MailNickname { get; set; }
        bool? SecurityEnabled { get; set; }
        string Visibility { get; set; }
        /// <summary>
        /// ProxyAddresses is one string here, not a collection.
        /// </summary>
        string ProxyAddresses { get; set; }
        DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// IsTeamsGroup is a plain bool, while IsTeamArchived is nullable and so may hold no value.
        /// </summary>
        bool IsTeamsGroup { get; set; }
        bool? IsTeamArchived { get; set; }
        string TeamPageUrl { get; set; }
        string Description { get; set; }
        Team TeamData { get; set; }
        List<GroupSimpleMember> Owners { get; set; }
        List<GroupSimpleMember> Users { get; set; }
        int NumberOfChannels { get; set; }
        DateTimeOffset? DeletedDateTime { get; set; }
        Guid SiteId { get; set; }
        SecurityGroupTypeEnum? Type { get; set; }

        bool ContainsTeamData();

    }
}
