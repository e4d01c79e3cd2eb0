/*
 * Wraps a data-fetch delegate together with a growing list of filter expressions and an optional
 * row cap, and hands both to the delegate on every GetData call. Filters passed to the second
 * constructor act as a baseline that ClearFilters restores, while the row cap is reset to null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class SQLQueryFunctionWrapper<T, U>
    {
        /// <summary>
        /// The delegate receives the wrapper's own working list rather than a copy, so it sees
        /// every filter added up to the moment of the call.
        /// </summary>
        private Func<List<Expression<Func<T, bool>>>, int?, IEnumerable<U>> _getDataFunc;
        private readonly List<Expression<Func<T, bool>>> _initFilterFuncs;
        private readonly List<Expression<Func<T, bool>>> _filterFuncs = new List<Expression<Func<T, bool>>>();

        public SQLQueryFunctionWrapper(Func<List<Expression<Func<T, bool>>>, int?, IEnumerable<U>> getDataFunc)
        {
            this._getDataFunc = getDataFunc;
        }

        public SQLQueryFunctionWrapper(Func<List<Expression<Func<T, bool>>>, int?, IEnumerable<U>> getDataFunc, List<Expression<Func<T, bool>>> initFilterFuncs)
        {
            this._getDataFunc = getDataFunc;
            _initFilterFuncs = initFilterFuncs;
            // The initial filters are copied into the working list; List.AddRange throws
            // ArgumentNullException if initFilterFuncs is null.
            _filterFuncs.AddRange(_initFilterFuncs);
        }
        public IEnumerable<U> GetData()
        {
            // Runs the delegate anew on every call with the current filters and row limit; nothing
            // is cached between calls.
            return _getDataFunc(_filterFuncs, MaxNumberOfRows);
        }
        public int? MaxNumberOfRows { get; set; }

        public void AddFilterFunc(Expression<Func<T, bool>> filterFunc)
        {
            _filterFuncs.Add(filterFunc);
        }

        public void ClearFilters()
        {
            _filterFuncs.Clear();
            MaxNumberOfRows = null;

            // With the single-argument constructor there is no baseline, so clearing leaves the
            // filter list empty.
            if (_initFilterFuncs != null)
            {
                _filterFuncs.AddRange(_initFilterFuncs);
            }
        }
    }
}
