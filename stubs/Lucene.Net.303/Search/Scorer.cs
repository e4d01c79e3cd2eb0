// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
namespace Lucene.Net.Search
{
    /// <summary>The scorer of the current segment; the collectors that use this stand-in ask nothing of it.</summary>
    public sealed class Scorer
    {
        internal Scorer()
        {
        }
    }
}
