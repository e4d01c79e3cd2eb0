// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Text;
using L = Lucene48::Lucene.Net.Util;

namespace Lucene.Net.Util
{
    public static class NumericUtils
    {
        /// <summary>Decodes a prefix-coded long term (its text as Term.Text gives it).</summary>
        public static long PrefixCodedToLong(string prefixCoded)
        {
            return L.NumericUtils.PrefixCodedToInt64(new L.BytesRef(Encoding.UTF8.GetBytes(prefixCoded)));
        }
    }
}
