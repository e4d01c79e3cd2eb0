// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LD = Lucene48::Lucene.Net.Documents;

namespace Lucene.Net.Documents
{
    /// <summary>The fields of one indexed entry, in the order they were added.</summary>
    public sealed class Document
    {
        private readonly List<IFieldable> _fields = new List<IFieldable>();

        public void Add(IFieldable field)
        {
            _fields.Add(field);
        }

        public IList<IFieldable> GetFields() => _fields;

        /// <summary>The text of the first field with this name, or null.</summary>
        public string Get(string name) => _fields.FirstOrDefault(x => x.Name == name)?.StringValue;

        internal LD.Document ToLucene48()
        {
            var doc = new LD.Document();
            foreach (var field in _fields)
                doc.Add(field is NumericField numeric ? numeric.ToLucene48() : ((Field)field).ToLucene48());
            return doc;
        }

        /// <summary>Stored numbers come back as their invariant text, as 3.0.3 stored them.</summary>
        internal static Document FromLucene48(LD.Document stored)
        {
            var doc = new Document();
            foreach (var field in stored.Fields)
            {
                var value = field.GetStringValue() ?? System.Convert.ToString(field.GetNumericValue(), CultureInfo.InvariantCulture);
                doc.Add(new Field(field.Name, value, Field.Store.YES, Field.Index.NO));
            }
            return doc;
        }
    }
}
