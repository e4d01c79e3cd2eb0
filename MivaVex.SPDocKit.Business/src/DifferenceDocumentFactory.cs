/*
 * Keeps the last registered difference-document generator as Default; until a registration,
 * Default is null.
 */
namespace MivaVex.SPDocKit.Business
{
    public static class DifferenceDocumentFactory
    {
        public static IDifferenceDocumentGenerator Default { get; private set; }

        public static void RegisterDefaultDifferenceDocumentGenerator(IDifferenceDocumentGenerator generator)
        {
            Default = generator;
        }
    }
}
