// Stand-in for Lucene.Net 3.0.3 (not served here): keeps the 3.0.3 name and hands the work on to
// Lucene.Net 4.8.0-beta00017. The README names this stand-in (stubs/Lucene.Net.303).
using System.Collections.Generic;

namespace Lucene.Net.Documents
{
    /// <summary>Loads the fields of the first set, lazily those of the second, and no others.</summary>
    public class SetBasedFieldSelector : FieldSelector
    {
        private readonly ISet<string> _fieldsToLoad;
        private readonly ISet<string> _lazyFieldsToLoad;

        public SetBasedFieldSelector(ISet<string> fieldsToLoad, ISet<string> lazyFieldsToLoad)
        {
            _fieldsToLoad = fieldsToLoad;
            _lazyFieldsToLoad = lazyFieldsToLoad;
        }

        public virtual FieldSelectorResult Accept(string fieldName)
        {
            if (_fieldsToLoad.Contains(fieldName))
                return FieldSelectorResult.LOAD;
            return _lazyFieldsToLoad.Contains(fieldName) ? FieldSelectorResult.LAZY_LOAD : FieldSelectorResult.NO_LOAD;
        }
    }
}
