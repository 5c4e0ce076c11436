using System;
using System.Threading;
using System.Threading.Tasks;

namespace GeneratedCommon.Tasks
{
    /// <summary>
    /// Task ends with the first value of the observable that TryGetResult takes. The observable's
    /// error faults it, completion with no value taken faults it with InvalidOperationException,
    /// and cancelling ct cancels it, or, with noThrowOnCancel, ends it with default(TResult).
    /// </summary>
    public abstract class FirstToTaskObservable<TArg, TResult> : IObserver<TArg>
    {
        private readonly IObservable<TArg> _observable;
        private readonly CancellationToken _ct;
        private readonly bool _noThrowOnCancel;
        private readonly TaskCompletionSource<TResult> _tcs = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly object _sync = new object();
        private bool _isSubscribed;
        private IDisposable _subscription;
        private CancellationTokenRegistration _registration;

        protected FirstToTaskObservable(IObservable<TArg> observable, CancellationToken ct, bool noThrowOnCancel)
        {
            _observable = observable;
            _ct = ct;
            _noThrowOnCancel = noThrowOnCancel;
        }

        /// <summary>
        /// Returning false skips the value. Returning true takes it, with either result or
        /// exception set.
        /// </summary>
        protected abstract bool TryGetResult(TArg arg, out TResult result, out Exception exception);

        /// <summary>
        /// The observable is subscribed when Task is first asked for, so a subclass has set its
        /// fields before any value reaches TryGetResult.
        /// </summary>
        public Task<TResult> Task
        {
            get
            {
                lock (_sync)
                {
                    if (!_isSubscribed)
                    {
                        _isSubscribed = true;
                        _registration = _ct.Register(Cancel);

                        if (!_tcs.Task.IsCompleted)
                            _subscription = _observable.Subscribe(this);

                        // A value may have ended the task while Subscribe ran, before
                        // _subscription was set.
                        if (_tcs.Task.IsCompleted)
                            End();
                    }
                }

                return _tcs.Task;
            }
        }

        void IObserver<TArg>.OnNext(TArg value)
        {
            if (_tcs.Task.IsCompleted || !TryGetResult(value, out var result, out var exception))
                return;

            if (exception != null)
                _tcs.TrySetException(exception);
            else
                _tcs.TrySetResult(result);

            End();
        }

        void IObserver<TArg>.OnError(Exception error)
        {
            _tcs.TrySetException(error);
            End();
        }

        void IObserver<TArg>.OnCompleted()
        {
            _tcs.TrySetException(new InvalidOperationException("The sequence completed with no value taken."));
            End();
        }

        private void Cancel()
        {
            if (_noThrowOnCancel)
                _tcs.TrySetResult(default(TResult));
            else
                _tcs.TrySetCanceled(_ct);

            End();
        }

        private void End()
        {
            _registration.Dispose();
            Interlocked.Exchange(ref _subscription, null)?.Dispose();
        }
    }
}
