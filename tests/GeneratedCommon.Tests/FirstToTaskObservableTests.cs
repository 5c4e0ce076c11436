/*
 * Checks that the task ends with the first value taken. It also checks that it faults on a
 * throwing selector, on the observable's error or on empty completion, and that cancelling either
 * cancels it or yields default, leaving no subscription.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using Xunit;

namespace GeneratedCommon.Tests
{
    public class FirstToTaskObservableTests
    {
        [Fact]
        public async Task Task_EndsWithTheFirstValueTaken_AndSkipsARefusedOne()
        {
            var subject = new Subject<int>();
            // Task is read before any value is pushed, since that read subscribes, and a Subject
            // does not replay earlier values.
            var task = new DelegateFirstToTaskObservable<int, string>(subject, x => x > 1, x => "v" + x).Task;

            subject.OnNext(1);
            // The value 1 is refused by x > 1, 2 is taken, and 3 arrives after the task has ended.
            subject.OnNext(2);
            subject.OnNext(3);

            Assert.Equal("v2", await task);
            // Ending the task disposes the subscription, so the subject is left without observers.
            Assert.False(subject.HasObservers);
            // Range(5, 3) yields 5, 6 and 7, and the first of them, 5, is expected.
            Assert.Equal(5, await new FirstToTaskObservable<int>(Observable.Range(5, 3)).Task);
        }

        [Fact]
        public async Task Task_Faults_OnAThrowingSelector_TheObservablesError_AndCompletionWithNoValue()
        {
            var selector = new DelegateFirstToTaskObservable<int, int>(Observable.Return(1), x => true, x => throw new FormatException());

            await Assert.ThrowsAsync<FormatException>(() => selector.Task);
            await Assert.ThrowsAsync<ArgumentException>(() => new FirstToTaskObservable<int>(Observable.Throw<int>(new ArgumentException())).Task);
            // Empty completes without a value, which faults the task with
            // InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => new FirstToTaskObservable<int>(Observable.Empty<int>()).Task);
        }

        [Fact]
        public async Task Cancellation_CancelsTheTask_OrEndsItWithDefaultWithNoThrowOnCancel()
        {
            using var cts = new CancellationTokenSource();
            var subject = new Subject<int>();
            var throwing = new FirstToTaskObservable<int>(subject, cts.Token).Task;
            var quiet = new FirstToTaskObservable<int>(subject, cts.Token, noThrowOnCancel: true).Task;

            // Both tasks registered on the token, so one cancel ends both. The quiet one ends with
            // default(int), 0.
            cts.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => throwing);
            Assert.Equal(0, await quiet);
            Assert.False(subject.HasObservers);
        }
    }
}
