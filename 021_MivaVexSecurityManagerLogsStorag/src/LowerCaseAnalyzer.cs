using System.IO;
using Lucene.Net.Analysis;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// Keeps the whole value as one token, lowercased, so exact-value fields match regardless of
    /// case.
    /// </summary>
    internal class LowerCaseAnalyzer : Analyzer
    {
        public override TokenStream TokenStream(string fieldName, TextReader reader)
        {
            return new LowerCaseFilter(new KeywordTokenizer(reader));
        }
    }
}
