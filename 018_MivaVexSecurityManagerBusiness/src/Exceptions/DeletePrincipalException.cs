/*
 * Parameterless exception with a default message; only its type identifies it.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions{
    public class DeletePrincipalException:Exception{
        public DeletePrincipalException ()  {
            
        }
    }
}
