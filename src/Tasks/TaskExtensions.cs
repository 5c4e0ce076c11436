/*
 * Extension methods that chain follow-up work onto tasks; they differ mainly in how failures
 * travel. The success handlers run only after the task succeeds and let faults and cancellation
 * propagate. OnError handles a single exception type. Then and ThenWithTask always run their
 * continuation with the original task, after swallowing or reporting its exception. PropagateTo
 * copies a task's outcome into a TaskCompletionSource.
 */
using GeneratedCommon.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SystemAsync;

namespace GeneratedCommon.Tasks
{
    public static class TaskExtensions
    {
        /// <summary>
        /// The handler runs only if awaiting t does not throw; a fault or cancellation skips it and
        /// surfaces from the returned task.
        /// </summary>
        public static async Task OnSuccess(this Task t, Action succesHandler)
        {
            await t;
            succesHandler();
        }

        public static async Task OnSuccess<T>(this Task<T> t, Action<T> succesHandler)
        {
            var result = await t;
            succesHandler(result);
        }

        public static async Task<T> OnSuccess<T>(this Task t, Func<T> succesHandler)
        {
            await t;
            return succesHandler();
        }

        public static async Task<U> OnSuccess<T, U>(this Task<T> t, Func<T, U> succesHandler)
        {
            var result = await t;
            return succesHandler(result);
        }

        /// <summary>
        /// The handler's task is awaited too, so its failure also faults the returned task.
        /// </summary>
        public static async Task OnSuccessWithTask(this Task t, Func<Task> succesHandler)
        {
            await t;
            await succesHandler();
        }

        public static async Task OnSuccessWithTask<T>(this Task<T> t, Func<T, Task> succesHandler)
        {
            var result = await t;
            await succesHandler(result);
        }

        public static async Task<T> OnSuccessWithTask<T>(this Task t, Func<Task<T>> succesHandler)
        {
            await t;
            return await succesHandler();
        }

        public static async Task<U> OnSuccessWithTask<T, U>(this Task<T> t, Func<T, Task<U>> succesHandler)
        {
            var result = await t;
            return await succesHandler(result);
        }

        /// <summary>
        /// Only exceptions assignable to TEx are handled. Any other exception propagates unchanged,
        /// and so does a cancellation unless TEx matches it.
        /// </summary>
        public static async Task OnError<TEx>(this Task t, Action<TEx> a) where TEx : Exception
        {
            try
            {
                await t;
            }
            catch (TEx ex)
            {
                a(ex);
            }
        }

        /// <summary>
        /// After the handler runs, the method returns default(T), so a handled failure looks like a
        /// default result to the caller.
        /// </summary>
        public static async Task<T> OnError<T, TEx>(this Task<T> t, Action<TEx> a) where TEx : Exception
        {
            try
            {
                return await t;
            }
            catch (TEx ex)
            {
                a(ex);
            }

            return default;
        }

        /// <summary>
        /// Throws the AggregateException itself rather than its inner exception. A canceled or
        /// unfinished task passes silently.
        /// </summary>
        public static void ThrowIfException(this Task t)
        {
            if (t.Exception != null)
                throw t.Exception;
        }

        public static void ThrowIfException(this Task t, Func<Task, bool> check)
        {
            if (t.Exception != null && check(t))
                throw t.Exception;
        }

        /// <summary>
        /// Any exception is swallowed here, cancellation included. The continuation gets the task
        /// itself and must check its Status or Exception to see what happened.
        /// </summary>
        public static async Task Then(this Task task, Action<Task> continuation)
        {
            try
            {
                await task;
            }
            catch { }

            continuation(task);
        }

        public static async Task<U> Then<U>(this Task task, Func<Task, U> continuation)
        {
            try
            {
                await task;
            }
            catch { }

            return continuation(task);
        }

        public static async Task Then<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            try
            {
                await task;
            }
            catch { }

            continuation(task);
        }

        public static async Task<U> Then<T, U>(this Task<T> task, Func<Task<T>, U> continuation)
        {
            try
            {
                await task;
            }
            catch { }

            return continuation(task);
        }

        /// <summary>
        /// Unlike Then, the caught exception is reported to the application before the continuation
        /// runs, even when it is a cancellation. The continuation's own failure is not caught.
        /// </summary>
        public static async Task ThenWithTask(this Task task, Func<Task, Task> continuation)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Application.Current.ReportUnhandledException(ex);
            }

            await continuation(task);
        }

        public static async Task ThenWithTask<T>(this Task<T> task, Func<Task<T>, Task> continuation)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Application.Current.ReportUnhandledException(ex);
            }

            await continuation(task);
        }

        public static async Task<U> ThenWithTask<U>(this Task task, Func<Task, Task<U>> continuation)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Application.Current.ReportUnhandledException(ex);
            }

            return await continuation(task);
        }

        public static async Task<U> ThenWithTask<T, U>(this Task<T> task, Func<Task<T>, Task<U>> continuation)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Application.Current.ReportUnhandledException(ex);
            }

            return await continuation(task);
        }

        /// <summary>
        /// This overcomes the potentially uninformative stacktrace issue with Task/TaskAwaiters
        /// </summary>
        public static async Task ThrowIfFaulted(this Task task)
        {
            // A cancellation also throws here but is dropped, because IsFaulted is false. The bare
            // throw keeps the exception's original stack trace.
            try
            {
                await task;
            }
            catch (Exception)
            {
                if (task.IsFaulted)
                    throw;
            }
        }

        public static async Task ThrowIfFaulted<T>(this Task<T> task)
        {
            try
            {
                await task;
            }
            catch (Exception)
            {
                if (task.IsFaulted)
                    throw;
            }
        }

        /// <summary>
        /// NoThrow(true) is awaited in place of the task. onComplete then runs only when the task
        /// ran to completion or is null, so a null task reaches the callback as null.
        /// </summary>
        public static async void FireNoThrow<T>(this Task<T> task, Action<Task<T>> onComplete)
        {
            if(task != null)
                await task.NoThrow(true);

            if (task == null || task.Status == TaskStatus.RanToCompletion)
                onComplete(task);
        }

        /// <summary>
        /// Each delegate starts only after the previous one finishes, and all get the same token.
        /// Cancellation is checked after each one, so a token canceled during the last delegate
        /// still throws once it returns. An empty sequence completes at once.
        /// </summary>
        public static async Task SequentialWhenAll(this IEnumerable<AsyncAction> tasks, CancellationToken ct = default(CancellationToken))
        {
            foreach (var task in tasks)
            {
                await task(ct);

                ct.ThrowIfCancellationRequested();
            }
        }

        public static void PropagateTo<T>(this Task<T> task, TaskCompletionSource<T> tcs)
            => task.ContinueWith(t => {
                // Cancellation is checked first. A fault passes the whole AggregateException as
                // one exception, and the Try setters leave an already completed tcs untouched.
                if (t.IsCanceled) tcs.TrySetCanceled();
                else if (t.Exception != null) tcs.TrySetException(t.Exception);
                else tcs.TrySetResult(t.Result);
            }, TaskContinuationOptions.ExecuteSynchronously);
    }
}
