/*
 * Implements the memberless IDifferenceDocumentGenerator, so it can be registered with
 * DifferenceDocumentFactory.
 */
using MivaVex.SPDocKit.Business;

namespace MivaVex.SPDocKit.UserControls.Utilities
{
    public class DifferenceDocumentGenerator : IDifferenceDocumentGenerator
    {
    }
}
