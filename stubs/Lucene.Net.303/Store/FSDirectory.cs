// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.IO;
using L = Lucene48::Lucene.Net.Store;

namespace Lucene.Net.Store
{
    public class FSDirectory : Directory
    {
        private FSDirectory(L.Directory inner) : base(inner)
        {
        }

        public static FSDirectory Open(DirectoryInfo path)
        {
            return new FSDirectory(L.FSDirectory.Open(path));
        }

        public static FSDirectory Open(string path)
        {
            return Open(new DirectoryInfo(path));
        }
    }
}
