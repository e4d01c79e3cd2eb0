/*
 * Export writes its output into a stream that the caller supplies.
 */
using System.IO;

namespace MivaVex.SecurityManager.Base.Interfaces.Export
{
    public interface IExportImplementation
    {
        void Export(Stream stream);
    }
}
