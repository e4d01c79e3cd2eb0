/*
 * Contract for checking whether a mail nickname is already used in a tenant.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    public interface IGroupClient
    {
        Task<bool> GroupWithMailNicknameExists(string mailNickname, int tenantId);
    }
}
