/*
 * Checks that a parsed Lucene query names at least one configured required field. AddRequiredField
 * builds the list; ValidateQuery walks the query tree through ValidateQueryCore, crossing off each
 * required field met in a leaf, then compares what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lucene.Net.Search;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    public class QueryValidator
    {
        private readonly List<string> _requiredFields = new List<string>();

        public void AddRequiredField(string field)
        {
            _requiredFields.Add(field);
        }

        internal bool ValidateQuery(Query q)
        {
            // Field names are matched ignoring case.
            var missingFields = new HashSet<string>(_requiredFields, StringComparer.OrdinalIgnoreCase);
            ValidateQueryCore(q, missingFields);
            // Passes when nothing is required or something was crossed off: with UserId and
            // Operation required, UserId:bob AND x leaves one of two, so true.
            return _requiredFields.Count == 0 || !(missingFields.Count == _requiredFields.Count);
        }

        internal void ValidateQueryCore(Query q, HashSet<string> missingFields)
        {
            if (q is BooleanQuery)
            {
                var clauses = (q as BooleanQuery).Clauses.ToList();
                foreach (var clause in clauses)
                {
                    ValidateQueryCore(clause.Query, missingFields);
                }
            }
            else
            {
                // Only term and long or int numeric range leaves yield a field; other leaf types
                // cross nothing off.
                var field = "";
                if (q is TermQuery)
                {
                    field = (q as TermQuery).Term.Field;
                }
                else if (q is NumericRangeQuery<long>)
                {
                    field = (q as NumericRangeQuery<long>).Field;
                }
                else if (q is NumericRangeQuery<int>)
                {
                    field = (q as NumericRangeQuery<int>).Field;
                }
                missingFields.Remove(field);
            }
        }
    }
}
