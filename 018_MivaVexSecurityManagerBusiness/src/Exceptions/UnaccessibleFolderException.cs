/*
 * Exception that records a caught exception and a folder path, exposing both through read-only
 * properties. The caught exception is not passed to the base constructor, so InnerException stays
 * null and Message is the default one.
 */
using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    public class UnaccessibleFolderException : Exception
    {
        public Exception OccuredException
        {
            get { return _occuredException; }
        }

        public string FolderPath
        {
            get { return _folderPath; }
        }

        private Exception _occuredException;
        private string _folderPath;

        public UnaccessibleFolderException(Exception ex, string folderPath)
        {
            _occuredException = ex;

            _folderPath = folderPath;
        }
    }
}
