/*
 * Runs queries against a Lucene index held by a LuceneIndexReader and turns the matching documents
 * into result rows. Every query overload ends in searchForCore, or in searchById for a single row.
 * Each of these hands a callback to a searcher-providing delegate. Inside the callback the query
 * is parsed and validated, QuasiSortByDocIdCollector gathers the matching doc ids, and mapResults
 * loads, orders and converts the documents. Each run is registered in a static table under a fresh
 * channel id and removed in a finally block, and cancellation is checked between steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using MivaVex.SecurityManager.Base.Audit;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.LogsStorage.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields;
using MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Fields.FieldSelectors;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl.Queries
{
    internal class LuceneSearcher : IIndexSearcher
    {
        #region Constructors

        #region Public

        public LuceneSearcher(
            LuceneIndexReader resources,
            HashSet<string> additionalDetailsParameters,
            Func<string, object, object> valueMapper)
        {
            _readResources = resources;
            // Descriptors are keyed case-insensitively so that getFieldValue finds them whatever
            // the stored field's casing. Two descriptor names that differ only by case make
            // ToDictionary throw here.
            _fieldDescriptorLookup = _readResources.Index
                .IndexFieldDescriptors.ToDictionary(descriptor => descriptor.Name, descriptor => descriptor,
                    StringComparer.OrdinalIgnoreCase);
            _valueMapper = valueMapper;
            _additionalDetailsParameters = additionalDetailsParameters;
            // The default tracer discards stats, so the finally block in searchForCore can always
            // call it unless a caller assigns null.
            PerfTracer = new NullPerfTracer();
        }

        #endregion

        #endregion

        #region Fields

        #region Private

        /// <summary>
        /// Shared by all instances, this maps each running search's channel id to the searcher
        /// executing it. An entry lasts from registration inside the search callback until the
        /// finally block removes it.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, LuceneSearcher> _activeSearchers =
            new ConcurrentDictionary<Guid, LuceneSearcher>();

        private readonly HashSet<string> _additionalDetailsParameters;
        /// <summary>
        /// Row cap used by the overloads that take no maxResultsToReturn argument, and by
        /// searchById.
        /// </summary>
        private readonly int _defaultMaxResultsToReturn = 1000;

        private readonly Dictionary<string, IIndexFieldDescriptor> _fieldDescriptorLookup;
        private readonly LuceneIndexReader _readResources;
        private readonly QueryValidator _queryValidator = new QueryValidator();
        private readonly Func<string, object, object> _valueMapper;

        #endregion

        #endregion

        #region Properties

        #region Public

        public IPerfTracer PerfTracer { get; set; }

        #endregion

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Looks up one document by its Lucene doc id rather than by query. The row id becomes the
        /// result's display query.
        /// </summary>
        public IIndexSearchResult Search(int rowId, CancellationToken cancellationToken)
        {
            return searchById(
                _readResources.Index.UseSearcher,
                rowId,
                cancellationToken);
        }

        /// <summary>
        /// Translates the requested selector kind into the FieldSelector passed to searcher.Doc.
        /// NoFilter, and any value not listed, yields null, which makes Lucene load all stored
        /// fields of each document.
        /// </summary>
        private FieldSelector getFieldSelector(FieldSelectorTypeEnum fieldSelectorType)
        {
            if (fieldSelectorType == FieldSelectorTypeEnum.NoFilter)
                return null;
            if (fieldSelectorType == FieldSelectorTypeEnum.GeneralFieldSelector)
                return new AuditGeneralFieldSelector<AuditData>(_additionalDetailsParameters);
            if (fieldSelectorType == FieldSelectorTypeEnum.ExtendedPropertiesFieldSelector)
                return new AuditGeneralFieldSelector<ExtendedPropertiesAuditData>(_additionalDetailsParameters);
            if (fieldSelectorType == FieldSelectorTypeEnum.CountOnly)
                return new LoadFirstFieldSelector();
            if (fieldSelectorType == FieldSelectorTypeEnum.UserAnalyticsFieldSelector)
                return new UserAnalyticsFieldSelector();
            if (fieldSelectorType == FieldSelectorTypeEnum.SPObjectAnalyticsFieldSelector)
                return new SPObjectAnalyticsFieldSelector();

            return null;
        }

        public IIndexSearchResult Search(string query,
            DateTime dateFrom,
            DateTime dateTo,
            CancellationToken cancellationToken)
        {
            return Search(query, _defaultMaxResultsToReturn, dateFrom, dateTo, cancellationToken);
        }

        public IIndexSearchResult Search(string query,
            DateTime dateFrom,
            DateTime dateTo,
            CancellationToken cancellationToken,
            FieldSelectorTypeEnum fieldSelectorType)
        {
            return Search(query, _defaultMaxResultsToReturn, dateFrom, dateTo, cancellationToken, fieldSelectorType);
        }

        public IIndexSearchResult Search(string query,
            int maxResultsToReturn,
            DateTime dateFrom,
            DateTime dateTo,
            CancellationToken cancellationToken)
        {
            return Search(query, maxResultsToReturn, dateFrom, dateTo, cancellationToken,
                FieldSelectorTypeEnum.NoFilter);
        }

        public IIndexSearchResult Search(string query,
            int maxResultsToReturn,
            DateTime dateFrom,
            DateTime dateTo,
            CancellationToken cancellationToken,
            FieldSelectorTypeEnum fieldSelectorType)
        {
            return searchForCore(
                _readResources.Index.UseSearcher,
                query,
                maxResultsToReturn,
                dateFrom,
                dateTo,
                cancellationToken,
                getFieldSelector(fieldSelectorType));
        }

        /// <summary>
        /// Uses the caller's searcher directly. The wrapping delegate ignores the date range and
        /// always runs the callback, so the result is built whenever the index reader is
        /// initialized.
        /// </summary>
        public IIndexSearchResult Search(IndexSearcher indexSearcher, string query, int maxResultsToReturn,
            DateTime dateFrom, DateTime dateTo, CancellationToken cancellationToken,
            FieldSelectorTypeEnum fieldSelectorType)
        {
            return searchForCore(
                (action, searchDateFrom, searchDateTo) => { action(indexSearcher); },
                query,
                maxResultsToReturn,
                dateFrom,
                dateTo,
                cancellationToken,
                getFieldSelector(fieldSelectorType));
        }

        #endregion

        #region Private

        private void registerCurrentSearch(Guid searchChannelID)
        {
            LuceneSearcher prev = null;
            // Adds this searcher under the channel id, or replaces whatever is already registered
            // there. Channel ids are new GUIDs for each search.
            _activeSearchers.AddOrUpdate(searchChannelID, guid => this, (guid, searcher) =>
            {
                prev = searcher;
                return this;
            });
        }

        private void unregisterCurrentSearch(Guid searchChannelId)
        {
            LuceneSearcher removedSearcher;
            // TryRemove tolerates a missing key, which is the case when the searcher callback
            // never ran and nothing was registered.
            _activeSearchers.TryRemove(searchChannelId, out removedSearcher);
        }

        private IIndexSearchResult searchById(
            Action<Action<IndexSearcher>, DateTime, DateTime> getSearcher,
            int rowId,
            CancellationToken cancellationToken)
        {
            LuceneSearchResult result;
            var searchRequestID = Guid.NewGuid();
            var searchChannelID = Guid.NewGuid();
            var sw = Stopwatch.StartNew();
            try
            {
                // This empty fallback result is returned as is if getSearcher never invokes the
                // callback or supplies a null searcher.
                result = new LuceneSearchResult(searchRequestID, new List<IIndexSearchResultRow>(), 0, new TimeSpan(),
                    false, "");
                getSearcher(searcher =>
                {
                    registerCurrentSearch(searchChannelID);
                    if (searcher == null)
                        return;

                    List<IIndexSearchResultRow> resultRows = new List<IIndexSearchResultRow>();
                    if (!cancellationToken.IsCancellationRequested)
                        resultRows = mapResults(searcher, new int[] {rowId}, _defaultMaxResultsToReturn,
                            cancellationToken);
                    sw.Stop();
                    result = new LuceneSearchResult(searchRequestID, resultRows, resultRows.Count,
                        TimeSpan.FromMilliseconds(sw.ElapsedMilliseconds), cancellationToken.IsCancellationRequested,
                        rowId.ToString());
                }, DateTime.MinValue, DateTime.Now);
                return result;
            }
            finally
            {
                unregisterCurrentSearch(searchChannelID);
            }
        }

        private IIndexSearchResult searchForCore(
            Action<Action<IndexSearcher>, DateTime, DateTime> getSearcher,
            string query,
            int maxResultsToReturn,
            DateTime dateFrom,
            DateTime dateTo,
            CancellationToken cancellationToken, FieldSelector fieldSelector = null)
        {
            LuceneSearchResult result;
            var searchRequestID = Guid.NewGuid();
            var searchChannelID = Guid.NewGuid();
            var sw = Stopwatch.StartNew();
            String actualIndexQuery = query;
            try
            {
                result = new LuceneSearchResult(searchRequestID, new List<IIndexSearchResultRow>(), 0, new TimeSpan(),
                    false, "");
                // An uninitialized reader yields the empty result without touching the index, and
                // the finally block still records the query stat.
                if (!_readResources.Initialized)
                    return result;
                getSearcher(searcher =>
                {
                    registerCurrentSearch(searchChannelID);
                    if (searcher == null)
                        return;

                    var preparedQuery = prepareLuceneQuery(query);
                    var luceneQuery = preparedQuery.Query;
                    // Kept for the perf stat. If parsing throws, the finally block logs the raw
                    // query instead.
                    actualIndexQuery = luceneQuery.ToString();
                    var weight = searcher.CreateWeight(luceneQuery);
                    // The buffer holds up to 5000 ids beyond the cap. With maxResultsToReturn 1000
                    // it keeps 6000 ids, mapResults orders them by CreationTime, and only the
                    // first 1000 become rows.
                    var docCollector = new QuasiSortByDocIdCollector(maxResultsToReturn + 5000);
                    var collector = new CancelableHitCollector(docCollector);
                    // Cancelling the token signals the wrapping collector. If the search then
                    // throws OperationCanceledException, docs stays null and the hit count stays
                    // 0, so the result is empty and marked canceled.
                    cancellationToken.Register(() => { collector.Cancel(); });

                    int[] docs = null;
                    var totalHither = 0;
                    try
                    {
                        searcher.Search(weight, null /* no filter */, collector);

                        docs = docCollector.GetDocs();
                        // The total counts every match, even those overwritten in the collector's
                        // buffer, so it can be larger than the number of rows returned.
                        totalHither = docCollector.TotalHits;
                    }
                    catch (OperationCanceledException)
                    {
                    }

                    var resultRows = new List<IIndexSearchResultRow>();

                    var sw1 = sw.Elapsed;

                    if (docs != null && !cancellationToken.IsCancellationRequested)
                        resultRows = mapResults(searcher, docs, maxResultsToReturn,
                            cancellationToken, fieldSelector);

                    sw.Stop();
                    var sw2 = sw.Elapsed - sw1;
                    // The stopwatch covers parsing, collection and mapping. The display query is
                    // the user's original text, not the parsed form.
                    result = new LuceneSearchResult(searchRequestID, resultRows, totalHither,
                        TimeSpan.FromMilliseconds(sw.ElapsedMilliseconds), cancellationToken.IsCancellationRequested,
                        preparedQuery.DisplayQuery);
                }, dateFrom, dateTo);

                return result;
            }
            finally
            {
                sw.Stop();
                // Runs on every exit, including parse errors, so each attempted search is traced
                // with its elapsed time.
                PerfTracer.WriteQueryStat(DateTime.Now, query, actualIndexQuery, sw.Elapsed);

                unregisterCurrentSearch(searchChannelID);
            }
        }


        private PrepareQueryResult prepareLuceneQuery(string query, bool ignoreAdditionalValidationCheck = false)
        {
            var displayQuery = query;
            // Unqualified terms search DocumentCompositeField and each field gets its own
            // analyzer. Numeric and date-time fields are registered with the parser so it can
            // treat them differently from text fields.
            var analyzerMap = _readResources.Index.InitFieldAnalyzerWrapper();
            var queryParser = new ExtendedQueryParser(Lucene.Net.Util.Version.LUCENE_30,
                "DocumentCompositeField", analyzerMap);

            _readResources.NumericFields.ToList().ForEach(x => { queryParser.AddNumericField(x); });
            _readResources.DateTimeFields.ToList().ForEach(x => { queryParser.AddDateTimeField(x); });
            // With AND as the default, a query like "error login" needs both terms, not either
            // one.
            queryParser.DefaultOperator = QueryParser.Operator.AND;
            Query qry;
            try
            {
                qry = queryParser.Parse(query);
            }
            catch (Exception ex)
            {
                // Any parser failure is rethrown as InvalidLuceneQueryException with a generic
                // message, keeping the parser error as the inner exception.
                throw new InvalidLuceneQueryException("Please enter a valid query.", ex);
            }

            // A query that parses can still be refused by QueryValidator unless the caller sets
            // ignoreAdditionalValidationCheck.
            if (!ignoreAdditionalValidationCheck && !_queryValidator.ValidateQuery(qry))
                throw new InvalidLuceneQueryException("Please enter a valid query.");
            return new PrepareQueryResult {DisplayQuery = displayQuery, Query = qry};
        }

        private List<IIndexSearchResultRow> mapResults(
            IndexSearcher searcher,
            int[] docs,
            int maxResultsToReturn,
            CancellationToken cancellationToken,
            FieldSelector fieldSelector = null)
        {
            var resultData = new List<IIndexSearchResultRow>();
            var sortedCandidates = new List<Document>();
            // Remembers each loaded Document's doc id, which both the sort tie-break and RowID
            // need once the documents are reordered.
            var idsByDocument = new Dictionary<Document, int>();
            for (var i = 0; i < docs.Length; i++)
            {
                // A cancel during loading returns an empty list, because no rows have been built
                // yet.
                if (cancellationToken.IsCancellationRequested)
                    return resultData;
                var doc = searcher.Doc(docs[i], fieldSelector);
                idsByDocument[doc] = docs[i];
                sortedCandidates.Add(doc);
            }

            // Sorts newest first: CreationTime is compared as a long in descending order, and
            // equal times put the higher doc id first. Every loaded document must carry a
            // CreationTime that parses as a long, or the sort throws.
            sortedCandidates.Sort((lhs, rhs) =>
            {
                var dateDiff = long.Parse(rhs.Get("CreationTime"))
                    .CompareTo(long.Parse(lhs.Get("CreationTime")));
                if (dateDiff == 0)
                    return idsByDocument[rhs] - idsByDocument[lhs];
                return dateDiff;
            });

            // For example, 6000 candidates with maxResultsToReturn 1000 yield 1000 rows, while 40
            // candidates yield 40.
            var endLimit = Math.Min(sortedCandidates.Count, maxResultsToReturn);
            for (var i = 0; i < endLimit; i++)
            {
                // A cancel here returns the rows built so far, already in newest-first order.
                if (cancellationToken.IsCancellationRequested)
                    return resultData;
                var doc = sortedCandidates[i];
                var fields = doc.GetFields();
                var row = new LuceneSearchResultRow();
                row.RowID = idsByDocument[doc];
                foreach (var field in fields)
                {
                    var value = getFieldValue(field);
                    if (float.NaN.Equals(value))
                        continue;

                    // Null values, from fields without a known descriptor, skip the mapper and are
                    // stored as null.
                    if (value != null)
                    {
                        var valueMapped = _valueMapper(field.Name, value);
                        // When mapping changes a value, the mapped value takes the field name and
                        // the raw value goes under the name plus "Original"; if a document repeats
                        // that field, the last value is kept.
                        if (!valueMapped.Equals(value))
                        {
                            row.Fields[field.Name] = new LuceneSearchResultField(field.Name, valueMapped);
                            row.Fields[field.Name + "Original"] = new LuceneSearchResultField(field.Name + "Original", value);
                            continue;
                        }
                    }
                    row.Fields[field.Name] = new LuceneSearchResultField(field.Name, value);
                }

                resultData.Add(row);
            }

            return resultData;
        }


        /// <summary>
        /// Converts a stored field to a typed value using its descriptor. String stays text,
        /// DateTime is read as a long and converted by LuceneTimeHelper, and Numeric becomes a
        /// long. Unknown fields and other types return null, and a non-numeric string in a DateTime
        /// or Numeric field makes long.Parse throw.
        /// </summary>
        private object getFieldValue(IFieldable field)
        {
            var desc = _fieldDescriptorLookup.ContainsKey(field.Name) ? _fieldDescriptorLookup[field.Name] : null;
            if (desc != null)
            {
                if (desc.IndexFieldType == IndexFieldTypeEnum.String)
                    return field.StringValue;
                if (desc.IndexFieldType == IndexFieldTypeEnum.DateTime)
                    return LuceneTimeHelper.GetDateTimeFromLong(long.Parse(field.StringValue));
                if (desc.IndexFieldType == IndexFieldTypeEnum.Numeric)
                    return long.Parse(field.StringValue);
            }

            return null;
        }

        #endregion

        #endregion
    }
}
