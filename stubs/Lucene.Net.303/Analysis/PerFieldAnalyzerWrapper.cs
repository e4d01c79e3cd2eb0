// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
extern alias Lucene48;
using System.Collections.Concurrent;
using L = Lucene48::Lucene.Net.Analysis;

namespace Lucene.Net.Analysis
{
    /// <summary>Uses the analyzer added for a field, and the default analyzer for any other field.</summary>
    public class PerFieldAnalyzerWrapper : Analyzer
    {
        private readonly ConcurrentDictionary<string, Analyzer> _analyzerMap;

        public PerFieldAnalyzerWrapper(Analyzer defaultAnalyzer) : this(defaultAnalyzer, new ConcurrentDictionary<string, Analyzer>())
        {
        }

        private PerFieldAnalyzerWrapper(Analyzer defaultAnalyzer, ConcurrentDictionary<string, Analyzer> analyzerMap)
            : base(new Lucene48Wrapper(defaultAnalyzer, analyzerMap))
        {
            _analyzerMap = analyzerMap;
        }

        public void AddAnalyzer(string fieldName, Analyzer analyzer)
        {
            _analyzerMap[fieldName] = analyzer;
        }

        private sealed class Lucene48Wrapper : L.AnalyzerWrapper
        {
            private readonly Analyzer _defaultAnalyzer;
            private readonly ConcurrentDictionary<string, Analyzer> _analyzerMap;

            public Lucene48Wrapper(Analyzer defaultAnalyzer, ConcurrentDictionary<string, Analyzer> analyzerMap)
                : base(PER_FIELD_REUSE_STRATEGY)
            {
                _defaultAnalyzer = defaultAnalyzer;
                _analyzerMap = analyzerMap;
            }

            protected override L.Analyzer GetWrappedAnalyzer(string fieldName)
            {
                return (_analyzerMap.TryGetValue(fieldName, out var analyzer) ? analyzer : _defaultAnalyzer).Lucene48;
            }
        }
    }
}
