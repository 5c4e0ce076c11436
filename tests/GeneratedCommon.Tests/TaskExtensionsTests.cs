/*
 * Exercises the task extension methods: success-only continuations, exception-type filters,
 * outcome-independent continuations, rethrow helpers, sequential running of async actions under a
 * cancellation token, and forwarding a task's outcome to a TaskCompletionSource. Most tests build
 * already-completed tasks through the Faulted and Canceled helpers, so only the sequential test
 * involves real waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using SystemAsync;
using Xunit;

namespace GeneratedCommon.Tests
{
    /// <summary>
    /// Sharing the Application collection keeps xUnit from running this class in parallel with
    /// other classes in that collection.
    /// </summary>
    [Collection("Application")]
    public class TaskExtensionsTests
    {
        private static Task Faulted() => Task.FromException(new InvalidOperationException());

        /// <summary>
        /// FromCanceled needs a token that is already canceled, which constructing it with true
        /// provides.
        /// </summary>
        private static Task Canceled() => Task.FromCanceled(new CancellationToken(true));

        [Fact]
        public async Task OnSuccess_GetsTheResult_AndIsSkippedOnAFault()
        {
            var called = false;

            Assert.Equal(3, await Task.FromResult(2).OnSuccess(x => x + 1));
            Assert.Equal(4, await Task.FromResult(2).OnSuccessWithTask(x => Task.FromResult(x * 2)));
            // The callbacks must be skipped for a faulted source, and the source's own exception
            // must surface, so called stays false.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Faulted().OnSuccess(() => { called = true; }));
            await Assert.ThrowsAsync<InvalidOperationException>(() => Faulted().OnSuccessWithTask(() => { called = true; return Task.CompletedTask; }));
            Assert.False(called);
        }

        [Fact]
        public async Task OnError_HandlesTheMatchingType_AndPassesAnotherThrough()
        {
            Exception handled = null;

            await Faulted().OnError<InvalidOperationException>(ex => handled = ex);
            Assert.IsType<InvalidOperationException>(handled);
            // A non-matching filter type leaves the fault unhandled, so the original exception
            // still propagates.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Faulted().OnError<ArgumentException>(ex => { }));
        }

        [Fact]
        public async Task Then_RunsAfterAFault_AndThenWithTaskReportsIt()
        {
            // Obtained before the faulted tasks are continued and awaited after them; the test
            // expects it to yield the InvalidOperationException.
            var reported = Reports.Next();

            Assert.True(await Faulted().Then(t => t.IsFaulted));
            Assert.True(await Faulted().ThenWithTask(t => Task.FromResult(t.IsFaulted)));
            Assert.IsType<InvalidOperationException>(await reported);
        }

        [Fact]
        public async Task ThrowIfException_AndThrowIfFaulted_RethrowAFaultButNotACancellation()
        {
            // ThrowIfException is synchronous and throws the wrapping AggregateException, while a
            // canceled task passes through it silently.
            Assert.Throws<AggregateException>(() => Faulted().ThrowIfException());
            Canceled().ThrowIfException();
            await Assert.ThrowsAsync<InvalidOperationException>(() => Faulted().ThrowIfFaulted());
            await Canceled().ThrowIfFaulted();
        }

        [Fact]
        public async Task SequentialWhenAll_RunsOneAfterAnother_AndCancellationStopsTheRest()
        {
            var log = new List<int>();
            using var cts = new CancellationTokenSource();
            // Each step logs n on entry and -n on exit, and step 2 cancels the shared token after
            // finishing.
            AsyncAction Step(int n) => async ct =>
            {
                log.Add(n);
                await Task.Delay(10);
                log.Add(-n);
                if (n == 2)
                    cts.Cancel();
            };

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new[] { Step(1), Step(2), Step(3) }.SequentialWhenAll(cts.Token));
            // The expected log 1, -1, 2, -2 shows step 1 ended before step 2 began and step 3
            // never started.
            Assert.Equal(new[] { 1, -1, 2, -2 }, log);
        }

        [Fact]
        public async Task PropagateTo_ForwardsResultFaultAndCancellation()
        {
            var result = new TaskCompletionSource<int>();
            var fault = new TaskCompletionSource<int>();
            var cancellation = new TaskCompletionSource<int>();

            Task.FromResult(5).PropagateTo(result);
            Task.FromException<int>(new InvalidOperationException()).PropagateTo(fault);
            Task.FromCanceled<int>(new CancellationToken(true)).PropagateTo(cancellation);

            Assert.Equal(5, await result.Task);
            await Assert.ThrowsAnyAsync<Exception>(() => fault.Task);
            // GetBaseException unwraps the aggregate so the forwarded fault's original type can be
            // checked.
            Assert.IsType<InvalidOperationException>(fault.Task.Exception.GetBaseException());
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancellation.Task);
        }
    }
}
