using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    /// <summary>
    /// A principal with its channel and whether it owns that channel.
    /// </summary>
    public class TeamChannelUser : PrincipalInfo
    {
        public int ChannelId { get; set; }
        public bool IsOwner { get; set; }
    }
}
