using System;
using System.Threading.Tasks;
using GeneratedCommon.ApplicationModel;

namespace GeneratedCommon.Tests
{
    /// <summary>
    /// Tests that read reports run in the "Application" collection, one at a time, so that each
    /// sees only its own.
    /// </summary>
    static class Reports
    {
        /// <summary>
        /// Replaces Application.Current with a new instance; the task ends with its first report.
        /// </summary>
        public static Task<Exception> Next()
        {
            var reported = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            Application.Current = new Application();
            Application.Current.UnhandledException += ex => reported.TrySetResult(ex);

            return reported.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }
    }
}
