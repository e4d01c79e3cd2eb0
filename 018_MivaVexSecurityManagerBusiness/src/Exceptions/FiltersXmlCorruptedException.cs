/*
 * Exception that keeps a caught exception and reports it as the base exception.
 */
using System;


namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class FiltersXmlCorruptedException : Exception
    {

        private Exception _rootException;

        public FiltersXmlCorruptedException(Exception e)
        {
            _rootException = e;
        }

        /// <summary>
        /// Returns the stored exception directly instead of walking an inner-exception chain.
        /// </summary>
        public override Exception GetBaseException()
        {
            return _rootException;
        }

    }
}
