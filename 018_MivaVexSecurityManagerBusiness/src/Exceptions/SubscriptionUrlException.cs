using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// A SharePoint URL given for a subscription that cannot be resolved; the message says why.
    /// </summary>
    public class SubscriptionUrlException : Exception
    {
        public SubscriptionUrlException(string message) : base(message)
        {
        }
    }
}
