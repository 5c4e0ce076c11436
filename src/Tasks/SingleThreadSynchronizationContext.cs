using GeneratedCommon.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GeneratedCommon.Tasks
{
    /// <summary>
    /// Post queues callbacks, and a dedicated thread runs them in the order they were posted.
    /// </summary>
    public class SingleThreadSynchronizationContext : SynchronizationContext
    {
        private bool _isActive;
        private List<(SendOrPostCallback action, object state)> _actions = new List<(SendOrPostCallback action, object state)>();
        private readonly object _sync = new Object();
        private TaskCompletionSource<Object> _tcs = new TaskCompletionSource<object>();
        private List<(SendOrPostCallback action, object state)> _actionExecutionBuffer = new List<(SendOrPostCallback action, object state)>();

        public SingleThreadSynchronizationContext()
        {
            _isActive = true;

            Thread innerThread = new Thread(UpdateLoop);
            innerThread.Start();
        }

        /// <summary>
        /// This only clears the flag. The loop finishes its current drain before exiting, and the
        /// returned task completes once the thread leaves the loop. Actions posted after the final
        /// drain are not run.
        /// </summary>
        public Task Stop()
        {
            _isActive = false;

            return _tcs.Task;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_sync)
            {
                _actions.Add((action: d, state: state));
            }
        }

        public bool IsEmpty
        {
            get { return _actions.Count == 0; }
        }

        public int Count => _actions.Count;

        private void UpdateLoop()
        {
            // Each call drains the queue at least once, so Stop(loopHandler) can run what is left
            // after the flag is cleared.
            do
            {
                do
                {
                    lock (_sync)
                    {
                        // Pending actions are moved to a buffer under the lock and run outside it.
                        // Posting threads are not blocked while callbacks run, and callbacks that
                        // Post are picked up on the next pass.
                        _actionExecutionBuffer.AddRange(_actions);
                        _actions.Clear();
                    }

                    // The inner loop repeats until a pass finds nothing queued. Only then does the
                    // thread sleep or check the active flag.
                    if (_actionExecutionBuffer.Count == 0)
                    {
                        break;
                    }

                    for (int i = 0; i < _actionExecutionBuffer.Count; i++)
                    {
                        (var a, var state) = _actionExecutionBuffer[i];
                        try
                        {
                            a(state);
                        }
                        catch (Exception e)
                        {
                            // A throwing callback is logged, and the rest of the batch still runs.
                            Log(e);
                        }
                    }

                    _actionExecutionBuffer.Clear();

                } while (true);
                
                // Sleeping 1 ms when idle keeps the loop from spinning on the CPU.
                Thread.Sleep(1);

            } while (_isActive);

            _tcs.TrySetResult(null);
        }

        /// <summary>
        /// Stop is a blocking call that will stop the execution once all the actions are done executing.
        /// </summary>
        /// <param name="loopHandler">Call back for allowing the caller to quit the loop early</param>
        public void Stop(Func<bool> loopHandler)
        {
            // The dedicated thread stops first, so what is still queued runs once, on this thread.
            Stop().Wait();

            while (_actions.Count > 0)
            {
                UpdateLoop();

                if (loopHandler())
                    return;
            }
        }

        private void Log(Exception ex)
        {
            // Cancellation is treated as expected and is not reported.
            if (ex is OperationCanceledException)
                return;

            Application.Current.ReportUnhandledException(ex);
        }
    }
}
