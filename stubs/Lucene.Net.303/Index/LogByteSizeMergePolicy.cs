// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using L = Lucene48::Lucene.Net.Index;

namespace Lucene.Net.Index
{
    /// <summary>The 3.0.3 default merge policy: merges segments of about equal byte size.</summary>
    public class LogByteSizeMergePolicy : MergePolicy
    {
        internal LogByteSizeMergePolicy(L.LogByteSizeMergePolicy inner) : base(inner)
        {
        }

        private L.LogByteSizeMergePolicy Policy => (L.LogByteSizeMergePolicy)Inner;

        public double MaxMergeMB
        {
            get => Policy.MaxMergeMB;
            set => Policy.MaxMergeMB = value;
        }

        internal int MergeFactor
        {
            get => Policy.MergeFactor;
            set => Policy.MergeFactor = value;
        }
    }
}
