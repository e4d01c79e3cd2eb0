/*
 * Models for user collaboration data. One is a per-user summary with a count of active
 * collaborators. The other is a weighted edge between two users that exposes From, To and Weight
 * to the network graph.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.Voyager;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel;

[TypeScript]
public class UserCollaborationSummaryViewModel : IUserEntityViewModel
{
    public int Id { get; set; }
    public string Username { get; set; }
    public string DisplayName { get; set; }
    public string Photo { get; set; }
    public int ActiveCollaborators { get; set; }
}

[TypeScript]
public class UserCollaborationViewModel : INetworkGraphEntry
{
    public string FirstUserId { get; set; }
    public string FirstUserDisplayName { get; set; }
    public string SecondUserId { get; set; }
    public string SecondUserDisplayName { get; set; }
    public int CollaborationCount { get; set; }

    /// <summary>
    /// Graph edges are labelled by display name, not by user id, so two users who share a display
    /// name map to the same node label.
    /// </summary>
    public string From => FirstUserDisplayName;
    public string To => SecondUserDisplayName;
    public int Weight => CollaborationCount;
}
