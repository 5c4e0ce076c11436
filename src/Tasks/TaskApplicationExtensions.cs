using GeneratedCommon.ApplicationModel;
using System;
using System.Threading.Tasks;

namespace GeneratedCommon.Tasks
{
    public static class TaskApplicationExtensions
    {
        /// <summary>
        /// Executes the task and forgets it afterwards without waiting for it to finish.
        /// This is analogous to starting a new thread and forgetting about it when you are not interested in the result.
        /// </summary>
        public static async void FireAndForget(this Task task)
        {
            if(task == null) return;

            // The continuation returns the task's exception instead of rethrowing it, so this
            // await never throws. A faulted task yields its AggregateException; a successful or
            // cancelled task yields null and nothing is reported.
            AggregateException ex = (await task.ContinueWith((t) => t.Exception, TaskContinuationOptions.ExecuteSynchronously));
            if (ex != null)
                Application.Current.ReportUnhandledException(ex);
        }

        /// <summary>
        /// A ValueTask may be awaited only once, and this method consumes it, so the caller must
        /// not await it again.
        /// </summary>
        public static async void FireAndForget(this ValueTask task)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Application.Current.ReportUnhandledException(ex);
            }
        }

        /// <summary>
        /// Executes the task and once it is finished the provided method is executed with the task as parameter. 
        /// The method is not executed if the task failed with exception or if the task has been cancelled.
        /// </summary>
        /// <param name="task">Task to execute</param>
        /// <param name="onComplete">Method called with the completed task</param>
        public static async void Fire(this Task task, Action<Task> onComplete)
        {
            Exception ex = null;
            if (task != null)
                ex = await task.ContinueWith((t) => t.Exception, TaskContinuationOptions.ExecuteSynchronously);

            // A cancelled task has a null Exception, so it is not reported and fails the status
            // check, and onComplete is skipped. A null task counts as done, and onComplete
            // receives null.
            if (ex != null)
                Application.Current.ReportUnhandledException(ex);
            else if (task == null || task.Status == TaskStatus.RanToCompletion)
                onComplete(task);
        }

        public static async void Fire<T>(this Task<T> task, Action<Task<T>> onComplete)
        {
            Exception ex = null;
            if (task != null)
                ex = await task.ContinueWith((t) => t.Exception, TaskContinuationOptions.ExecuteSynchronously);

            if (ex != null)
                Application.Current.ReportUnhandledException(ex);
            else if (task == null || task.Status == TaskStatus.RanToCompletion)
                onComplete(task);
        }
    }
}
