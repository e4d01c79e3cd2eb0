using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The owner of a site collection cannot be removed from it.
    /// </summary>
    public class CannotRemoveSiteCollectionOwner : Exception
    {
    }
}
