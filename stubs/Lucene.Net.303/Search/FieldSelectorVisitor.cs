// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using Lucene.Net.Documents;
using LD = Lucene48::Lucene.Net.Documents;
using LI = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Search
{
    /// <summary>Loads the stored fields a 3.0.3 FieldSelector accepts; lazy fields are loaded at once.</summary>
    internal sealed class FieldSelectorVisitor : LD.DocumentStoredFieldVisitor
    {
        private readonly FieldSelector _selector;
        private bool _stop;

        public FieldSelectorVisitor(FieldSelector selector)
        {
            _selector = selector;
        }

        public override Status NeedsField(LI.FieldInfo fieldInfo)
        {
            if (_stop)
                return Status.STOP;
            switch (_selector.Accept(fieldInfo.Name))
            {
                case FieldSelectorResult.NO_LOAD:
                    return Status.NO;
                case FieldSelectorResult.LOAD_AND_BREAK:
                    _stop = true;
                    return Status.YES;
                default:
                    return Status.YES;
            }
        }
    }
}
