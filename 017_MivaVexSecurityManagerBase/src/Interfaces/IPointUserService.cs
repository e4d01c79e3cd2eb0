/*
 * Fetches a UserDto per tenant; the nullable Guid matches IPointUser.Id, which may be null.
 */
using MivaVex.SecurityManager.Base.DTO.Users;
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPointUserService
    {
        Task<UserDto> GetPointUser(int tenantId, Guid? userId);
    }
}
