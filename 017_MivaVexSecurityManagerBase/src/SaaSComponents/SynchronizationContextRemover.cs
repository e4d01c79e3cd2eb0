/*
 * Custom awaitable that lets the rest of an async method run without a synchronization context.
 * The struct is its own awaiter. If no context is present it reports completion and the method
 * simply continues; otherwise the compiler-generated code calls OnCompleted. OnCompleted clears
 * the context, runs the continuation inline on the current thread, and then restores the previous
 * context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace MivaVex.SecurityManager.Base.SaaSComponents
{
    public struct SynchronizationContextRemover : INotifyCompletion
    {
        public bool IsCompleted => SynchronizationContext.Current == null;

        public void OnCompleted(Action continuation)
        {
            var prevContext = SynchronizationContext.Current;
            try
            {
                // The context is cleared before the continuation runs, so any awaits inside it
                // capture no context.
                SynchronizationContext.SetSynchronizationContext(null);
                continuation();
            }
            finally
            {
                // The finally block restores the caller's context even when the continuation
                // throws.
                SynchronizationContext.SetSynchronizationContext(prevContext);
            }
        }

        public SynchronizationContextRemover GetAwaiter()
        {
            return this;
        }

        /// <summary>
        /// There is nothing to return or rethrow; awaiting this yields no value.
        /// </summary>
        public void GetResult()
        {
        }
    }
}
