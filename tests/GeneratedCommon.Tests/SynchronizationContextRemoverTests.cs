/*
 * Checks that awaiting SynchronizationContextRemover runs the rest of the method with no context
 * while the caller keeps its own, and that awaiting CompletedAwaiter finishes synchronously.
 */
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using Xunit;

namespace GeneratedCommon.Tests
{
    public class SynchronizationContextRemoverTests
    {
        [Fact]
        public void Remover_LeavesTheContext_AndCompletedAwaiterContinuesSynchronously()
        {
            var context = new SynchronizationContext();
            var seen = context;
            async Task Leave()
            {
                await new SynchronizationContextRemover();
                seen = SynchronizationContext.Current;
            }
            async Task Pass() => await new CompletedAwaiter();

            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                // Leave is not awaited. The asserts right after it show that its continuation
                // already ran on this thread, saw no context, and left the caller's context in
                // place.
                _ = Leave();
                Assert.Null(seen);
                Assert.Same(context, SynchronizationContext.Current);
            }
            finally
            {
                // The previous context is restored so later code on this thread is unaffected.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            Assert.True(Pass().IsCompleted);
        }
    }
}
