/*
 * Passes rows from an inner enumerator until a row count is exceeded, then raises the cap event
 * and stops.
 */
using System.Collections;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.Export.Utils
{
    internal class ExportEnumerator : IEnumerator<object>
    {
        private readonly System.EventHandler<bool> _onMaxRowCountReached;
        private readonly IEnumerator<object> _initialEnumerator;
        private int _currentRowCount;
        private readonly int _maxRowCount;

        public ExportEnumerator(IEnumerable<object> initialCollection, System.EventHandler<bool> onMaxRowCountReached, int maxRowCount)
        {
            _initialEnumerator = initialCollection.GetEnumerator();
            _onMaxRowCountReached = onMaxRowCountReached;
            _maxRowCount = maxRowCount;
        }
        /// <summary>
        /// The count is incremented before the check and before touching the inner enumerator. For
        /// example, with a cap of 2 over 5 items, calls one and two advance the inner enumerator;
        /// call three makes the count 3, raises the event with true and returns false. A cap of 0
        /// stops on the first call.
        /// </summary>
        public bool MoveNext()
        {
            _currentRowCount++;
            if (_currentRowCount > _maxRowCount)
            {
                _onMaxRowCountReached(this, true);
                return false;
            }
            return _initialEnumerator.MoveNext();
        }

        public object Current
        {
            get { return _initialEnumerator.Current; }
        }

        /// <summary>
        /// Resets the counter as well as the inner enumerator, so a reset enumeration starts from a
        /// full allowance.
        /// </summary>
        public void Reset()
        {
            _currentRowCount = 0;
            _initialEnumerator.Reset();
        }

        public void Dispose()
        {
        }
    }
}
