/*
 * Two obsolete not-found exceptions. The base class formats an entity name and id or takes a ready
 * message, and the credentials subclass formats a username or an id. Neither overrides StatusCode.
 */
using System;

namespace MivaVex.SecurityManager.Base.Exceptions
{
    [Obsolete]
    public class EntityNotFoundException : ApiException
    {
        public EntityNotFoundException(string entity, int id) : base($"Entity '{entity}' with id '{id} not found.")
        {
        }

        public EntityNotFoundException(string message) : base(message)
        {
        }
    }

    [Obsolete]
    public class CredentialsNotFoundException : EntityNotFoundException
    {
        public CredentialsNotFoundException(string username) : base($"The username '{username}' was not found.")
        {
        }
        public CredentialsNotFoundException(int id) : base($"Credentials with id: '{id}' not found.")
        {
        }
    }
}
