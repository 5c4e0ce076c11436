/*
 * Checks that posted callbacks run in order on one thread other than the caller's, and that a
 * throwing callback is reported to Application.Current without stopping later ones. It also checks
 * that Stop with a loop handler drains the queue, running each action once, including one posted
 * after the dedicated thread ended.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using Xunit;

namespace GeneratedCommon.Tests
{
    /// <summary>
    /// The "Application" collection keeps this test apart from others that replace
    /// Application.Current and read its reports.
    /// </summary>
    [Collection("Application")]
    public class SingleThreadSynchronizationContextTests
    {
        [Fact]
        public async Task Post_RunsInOrderOnOneOtherThread_AndReportsAThrowingCallback()
        {
            // The report handler is attached before anything is posted, so the throwing callback
            // cannot run first.
            var reported = Reports.Next();
            var context = new SingleThreadSynchronizationContext();
            var runs = new ConcurrentQueue<(int n, Thread thread)>();
            var caller = Thread.CurrentThread;

            context.Post(_ => runs.Enqueue((1, Thread.CurrentThread)), null);
            context.Post(_ => throw new InvalidOperationException(), null);
            context.Post(_ => runs.Enqueue((2, Thread.CurrentThread)), null);

            // The report arrives while the context keeps going, and callback 2 still runs after
            // the one that threw.
            Assert.IsType<InvalidOperationException>(await reported);
            await context.Stop().WaitAsync(TimeSpan.FromSeconds(5));
            var r = runs.ToArray();
            Assert.Equal(new[] { 1, 2 }, new[] { r[0].n, r[1].n });
            Assert.Same(r[0].thread, r[1].thread);
            Assert.NotSame(caller, r[0].thread);
        }

        [Fact]
        public void StopWithLoopHandler_ReturnsWithTheQueueEmpty_AndEachActionRunOnce()
        {
            var context = new SingleThreadSynchronizationContext();
            var counts = new int[5];
            Thread dedicatedThread = null, lastThread = null;
            // Stop runs on a pool thread with a 5 s limit, so a hang fails the test instead of
            // blocking it.
            void StopWithin() => Assert.True(Task.Run(() => context.Stop(() => false)).Wait(5000));

            using var started = new ManualResetEventSlim();
            // started holds the loop until the first action runs on the dedicated thread. The
            // sleep keeps the next three queued behind it when Stop is called.
            context.Post(_ => { started.Set(); Thread.Sleep(300); counts[0]++; dedicatedThread = Thread.CurrentThread; }, null);
            started.Wait();
            for (var i = 1; i < 4; i++)
            {
                var n = i;
                context.Post(_ => counts[n]++, null);
            }
            StopWithin();

            // Posted after the dedicated thread stopped, this one runs on the stopping thread.
            context.Post(_ => { counts[4]++; lastThread = Thread.CurrentThread; }, null);
            StopWithin();

            Assert.True(context.IsEmpty);
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, counts);
            // The action posted after the stop ran on a thread other than the dedicated one.
            Assert.NotSame(dedicatedThread, lastThread);
        }
    }
}
