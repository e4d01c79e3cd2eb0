/*
 * Wraps a row sequence so that enumeration stops at a row cap. Each GetEnumerator call starts a
 * fresh counter, while every enumerator raises the same OnMaxRowCountReached handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.Export.Utils
{
    public class ExportEnumerable : IEnumerable<object>
    {
        private readonly IEnumerable<object> _initialCollection;
        private readonly int _maxRowCount;
        /// <summary>
        /// Starts as an empty handler, so the enumerator can invoke it without a null check.
        /// </summary>
        public EventHandler<bool> OnMaxRowCountReached = (sender, reached) => { };

        public ExportEnumerable(IEnumerable<object> initialCollection, int maxRowCount)
        {
            _initialCollection = initialCollection;
            _maxRowCount = maxRowCount;
        }

        public IEnumerator<object> GetEnumerator()
        {
            return new ExportEnumerator(_initialCollection, OnMaxRowCountReached, _maxRowCount);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
