/*
 * Fixed identity for the service itself, with a constant user name and an id that is always
 * Guid.Empty; PointSecurityContext.GetUser detects this type and looks the user up by name.
 */
using System;
using MivaVex.SecurityManager.Base.Interfaces;

// ReSharper disable once CheckNamespace
namespace MivaVex.SecurityManager.Business.RoleBasedSecurity
{
    // ReSharper disable once UnusedMember.Global
    public class PointServiceUser : IPointUser
    {
        public static string PointServiceUserName => "MivaVex Point";

        public Guid? Id => Guid.Empty;

        public string UserName => PointServiceUserName;

        public PointServiceUser()
        { }
    }
}
