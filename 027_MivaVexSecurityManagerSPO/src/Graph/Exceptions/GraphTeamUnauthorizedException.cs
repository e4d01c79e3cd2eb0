/*
 * Obsolete API exception for unauthorized team access, built with no message or data.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;

namespace MivaVex.SecurityManager.SPO.Graph.Exceptions
{
    [Obsolete]
    public class GraphTeamUnauthorizedException : ApiException
    {
        public GraphTeamUnauthorizedException()
        {
        }
    }
}
