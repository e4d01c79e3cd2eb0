/*
 * Exception for a connected unified group that cannot be found, with a message naming the missing
 * id, given either as a Guid or as an integer SpObjectId.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class ConnectedUnifiedGroupNotFoundException :Exception
    {
        public ConnectedUnifiedGroupNotFoundException(Guid id):base(string.Format("Connected unified group with id: '{0}' not found.",id))
            {}

        public ConnectedUnifiedGroupNotFoundException(int id) : base(string.Format("Connected unified group with SpObjectId: '{0}' not found.",id))
            {}
    }
}
