using System;

namespace GeneratedCommon.ApplicationModel
{
    /// <summary>
    /// Receives the exceptions that fire-and-forget tasks, continuations and the single-thread
    /// context cannot hand back to a caller.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Starts with a working instance; a caller may replace it with its own.
        /// </summary>
        public static Application Current { get; set; } = new Application();

        public event Action<Exception> UnhandledException;

        /// <summary>
        /// Raises UnhandledException. With no handler attached the exception is written to
        /// standard error, so it is never lost silently.
        /// </summary>
        public void ReportUnhandledException(Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
                handler(ex);
            else
                Console.Error.WriteLine(ex);
        }
    }
}
