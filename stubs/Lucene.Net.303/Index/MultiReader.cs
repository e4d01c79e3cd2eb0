// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Linq;
using L = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Index
{
    /// <summary>Reads several indexes as one; disposing it disposes its sub-readers.</summary>
    public class MultiReader : IndexReader
    {
        private readonly IndexReader[] _subReaders;

        public MultiReader(params IndexReader[] subReaders)
            : base(new L.MultiReader(subReaders.Select(x => x.Inner).ToArray()))
        {
            _subReaders = subReaders;
        }

        public override IndexReader Reopen()
        {
            var reopened = _subReaders.Select(x => x.Reopen()).ToArray();
            return reopened.SequenceEqual(_subReaders) ? this : new MultiReader(reopened);
        }
    }
}
