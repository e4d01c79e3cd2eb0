using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The caller may not see the principal that a logged action affected.
    /// </summary>
    public class UnauthorizedActionDetails : UnauthorizedAccessException
    {
        public UnauthorizedActionDetails() : base("You are not allowed to see the details of this action.")
        {
        }
    }
}
