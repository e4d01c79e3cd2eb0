/*
 * Extends PrincipalInfo with a channel ID and an owner flag; the int constructor presets the
 * inherited PrincipalID.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Business.Services.Models
{
    public class TeamChannelUser : PrincipalInfo
    {
        public TeamChannelUser()
        {
        }

        public TeamChannelUser(int principalId)
        {
            PrincipalID = principalId;
        }

        public int ChannelId { get; set; }
        public bool IsOwner { get; set; }
    }
}
