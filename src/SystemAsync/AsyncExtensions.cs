using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SystemAsync
{
    public static class AsyncExtensions
    {
        /// <summary>
        /// Awaiting the result completes when the task ends, whatever its outcome, and never
        /// throws. continueOnCapturedContext has the meaning it has in ConfigureAwait.
        /// </summary>
        public static ConfiguredTaskAwaitable NoThrow(this Task task, bool continueOnCapturedContext)
        {
            var options = ConfigureAwaitOptions.SuppressThrowing;
            if (continueOnCapturedContext)
                options |= ConfigureAwaitOptions.ContinueOnCapturedContext;

            return task.ConfigureAwait(options);
        }
    }
}
