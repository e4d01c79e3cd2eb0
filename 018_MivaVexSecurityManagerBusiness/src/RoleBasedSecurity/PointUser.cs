/*
 * Plain user identity holding an optional id and a user name, filled either from an id alone or
 * from a claims principal.
 */
using System;
using System.Dynamic;
using System.Security.Principal;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

// ReSharper disable once CheckNamespace
namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    public class PointUser : IPointUser
    {
        public Guid? Id { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// UserName stays null here, which the factory's user-name check rejects.
        /// </summary>
        public PointUser(Guid? id)
        {
            Id = id;
        }

        public PointUser(PointClaimsPrincipal pointClaimsPrincipal)
        {
            UserName = pointClaimsPrincipal.UserName;

            // A principal id that does not parse as a GUID leaves Id null, while UserName is still
            // copied.
            if (Guid.TryParse(pointClaimsPrincipal.Id, out var id))
            {
                Id = id;
            }
        }
    }
}
