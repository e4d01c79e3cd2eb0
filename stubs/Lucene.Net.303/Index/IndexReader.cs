// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System;
using System.Linq;
using L = Lucene48::Lucene.Net.Index;
using Lucene.Net.Store;

namespace Lucene.Net.Index
{
    public class IndexReader : IDisposable
    {
        internal IndexReader(L.IndexReader inner)
        {
            Inner = inner;
        }

        internal L.IndexReader Inner { get; }

        /// <summary>Opens the last commit of the directory; 4.8 readers are always read-only.</summary>
        public static IndexReader Open(Directory directory, bool readOnly)
        {
            return new IndexReader(L.DirectoryReader.Open(directory.Inner));
        }

        public int NumDocs() => Inner.NumDocs;

        public int DocFreq(Term t) => Inner.DocFreq(t.ToLucene48());

        /// <summary>
        /// Positions on the first term at or after t, in field name order and then term order, as
        /// 3.0.3 did across its single term dictionary.
        /// </summary>
        public TermEnum Terms(Term t)
        {
            var fields = L.MultiFields.GetFields(Inner);
            if (fields != null)
            {
                foreach (var field in fields.Where(f => string.CompareOrdinal(f, t.Field) >= 0).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var termsEnum = fields.GetTerms(field)?.GetEnumerator();
                    if (termsEnum == null)
                        continue;
                    if (field == t.Field)
                    {
                        if (termsEnum.SeekCeil(new Lucene48::Lucene.Net.Util.BytesRef(t.Text)) != L.TermsEnum.SeekStatus.END)
                            return new TermEnum(new Term(field, termsEnum.Term.Utf8ToString()));
                    }
                    else if (termsEnum.MoveNext())
                        return new TermEnum(new Term(field, termsEnum.Term.Utf8ToString()));
                }
            }
            return new TermEnum(null);
        }

        /// <summary>Returns a new reader when the index changed since this one was opened, else this one.</summary>
        public virtual IndexReader Reopen()
        {
            if (Inner is L.DirectoryReader directoryReader)
            {
                var changed = L.DirectoryReader.OpenIfChanged(directoryReader);
                if (changed != null)
                    return new IndexReader(changed);
            }
            return this;
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
