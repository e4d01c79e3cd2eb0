/*
 * Abstract exception base that subclasses build by passing a message and the underlying exception
 * that caused it.
 */
using System;

namespace MivaVex.SecurityManager.Business.Installation
{
    public abstract class RoleException : Exception
    {
        protected RoleException(string message, Exception originalException) : base(message, originalException)
        {
        }
    }
}
