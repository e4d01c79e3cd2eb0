/*
 * API exception whose message prefixes the given detail with a fixed sentence about alert creation
 * failing.
 */
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions.Alerts
{
    public class AlertCreationException: ApiException
    {
        public AlertCreationException(string message) : base($"There was an error while creating alert: {message}")
        {
        }
    }
}
