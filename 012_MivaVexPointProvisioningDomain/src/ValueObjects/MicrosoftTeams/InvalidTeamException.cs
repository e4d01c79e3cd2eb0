/*
 * Exception that carries only a message, for invalid team data.
 */
using System;

namespace MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams
{
    public class InvalidTeamException : Exception
    {
        public InvalidTeamException(string msg) : base(msg) { }
    }
}
