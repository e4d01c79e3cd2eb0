/*
 * Minimal user identity: a nullable Guid id and a user name, both read-only.
 */
using System;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IPointUser
    {
        Guid? Id { get; }
        string UserName { get; }
    }
}
