/*
 * Plain exception for MFA load failures; new MFALoadException() passes an empty message and a null
 * cause to Exception.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions.MFASettings
{
    public class MFALoadException : Exception
    {
        public MFALoadException(string message = "", Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
