/*
 * Reports a site collection that is invalid or cannot be reached, and quotes the given value in
 * the message.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    public class InvalidClientSiteCollectionException : Exception
    {
        public InvalidClientSiteCollectionException(string siteCollection) : base($"'{siteCollection}' is not a valid site collection or is not accessible.")
        {

        }
    }
}
