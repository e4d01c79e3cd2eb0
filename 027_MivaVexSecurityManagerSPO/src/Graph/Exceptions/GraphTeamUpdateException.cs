/*
 * Obsolete API exception for a failed team update that passes the caller's message to its base.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    [Obsolete]
    public class GraphTeamUpdateException : ApiException
    {
        public GraphTeamUpdateException(string message) : base(message)
        {
        }
    }
}
