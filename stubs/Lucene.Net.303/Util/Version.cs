// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
namespace Lucene.Net.Util
{
    /// <summary>The match version; part 021 asks for 3.0 behaviour, which 4.8 keeps as LUCENE_30.</summary>
    public enum Version
    {
        LUCENE_30
    }
}
