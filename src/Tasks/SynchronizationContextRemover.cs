/*
 * Awaiting this struct drops the current SynchronizationContext for the code that follows. With no
 * context it continues synchronously; otherwise OnCompleted runs the continuation inline with the
 * context cleared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GeneratedCommon.Tasks
{
    public struct SynchronizationContextRemover : INotifyCompletion
    {
        public bool IsCompleted
        {
            get
            {
                return SynchronizationContext.Current == null;
            }
        }

        public void OnCompleted(Action continuation)
        {
            var prevContext = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext(null);

                continuation();
            }
            finally
            {
                // The finally block puts the caller's context back once the continuation returns
                // or throws.
                SynchronizationContext.SetSynchronizationContext(prevContext);
            }
        }

        public SynchronizationContextRemover GetAwaiter()
        {
            return this;
        }

        public void GetResult()
        {
        }
    }
}
