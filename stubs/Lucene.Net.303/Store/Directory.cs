// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using L = Lucene48::Lucene.Net.Store;

namespace Lucene.Net.Store
{
    public abstract class Directory : IDisposable
    {
        internal Directory(L.Directory inner)
        {
            Inner = inner;
        }

        internal L.Directory Inner { get; }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
