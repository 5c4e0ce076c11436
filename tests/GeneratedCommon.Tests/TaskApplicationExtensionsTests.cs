/*
 * Checks that FireAndForget and Fire report a faulted task to Application.Current. Fire and
 * FireNoThrow call onComplete only for a task that ran to completion, and not for a canceled or
 * faulted one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using Xunit;

namespace GeneratedCommon.Tests
{
    [Collection("Application")]
    public class TaskApplicationExtensionsTests
    {
        [Fact]
        public async Task FireAndForget_ReportsAFault()
        {
            var reported = Reports.Next();

            Task.FromException(new InvalidOperationException()).FireAndForget();

            // GetBaseException unwraps any exception that wraps the fault before the type is
            // checked.
            Assert.IsType<InvalidOperationException>((await reported).GetBaseException());
        }

        [Fact]
        public async Task Fire_ReportsAFault_AndCallsOnCompleteOnlyOnSuccess()
        {
            var reported = Reports.Next();
            var completed = new List<Task>();

            Task.CompletedTask.Fire(completed.Add);
            Task.FromCanceled(new CancellationToken(true)).Fire(completed.Add);
            Task.FromException(new InvalidOperationException()).Fire(completed.Add);

            Assert.IsType<InvalidOperationException>((await reported).GetBaseException());
            // Of the three tasks, only the one that completed successfully reached onComplete.
            Assert.Equal(new[] { Task.CompletedTask }, completed);
        }

        [Fact]
        public void FireNoThrow_CallsOnCompleteOnlyOnSuccess()
        {
            var ok = Task.FromResult(1);
            var completed = new List<Task<int>>();

            ok.FireNoThrow(completed.Add);
            Task.FromException<int>(new InvalidOperationException()).FireNoThrow(completed.Add);

            // Only the successful task was passed on, so the faulted one was skipped.
            Assert.Equal(new[] { ok }, completed);
        }
    }
}
