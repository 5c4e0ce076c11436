/*
 * Two TryGetResult overrides decide, for each observed item, whether it yields the task's outcome.
 * The plain version accepts every item as the result as it is, while the delegate version accepts
 * only items that match a predicate and maps them through a selector.
 */
using System;
using System.Threading;

namespace GeneratedCommon.Tasks
{
    public class FirstToTaskObservable<TResult> : FirstToTaskObservable<TResult, TResult>
    {
        public FirstToTaskObservable(IObservable<TResult> observable, CancellationToken ct = default(CancellationToken), bool noThrowOnCancel = false) : base(observable, ct, noThrowOnCancel)
        {
        }

        protected override bool TryGetResult(TResult arg, out TResult result, out Exception exception)
        {
            result = arg;
            exception = null;

            return true;
        }
    }

    public class DelegateFirstToTaskObservable<TArg, TResult> : FirstToTaskObservable<TArg, TResult>
    {
        private readonly Func<TArg, bool> _predicate;
        private readonly Func<TArg, TResult> _selector;

        public DelegateFirstToTaskObservable(
            IObservable<TArg> observable,
            Func<TArg, bool> predicate,
            Func<TArg, TResult> selector,
            CancellationToken ct = default(CancellationToken),
            bool noThrowOnCancel = false)
            :base(observable, ct, noThrowOnCancel)
        {
            // Null delegates are rejected at construction, so TryGetResult never has to check
            // them.
            _predicate = predicate ?? throw new NullReferenceException(nameof(predicate));
            _selector = selector ?? throw new NullReferenceException(nameof(selector));
        }

        protected override bool TryGetResult(TArg arg, out TResult result, out Exception exception)
        {
            // An item that fails the predicate returns false with default outputs. A matching item
            // returns true even when the selector throws.
            if (_predicate(arg))
            {
                try
                {
                    result = _selector(arg);
                    exception = null;
                }
                catch (Exception ex)
                {
                    // The selector's exception is captured rather than thrown, and is handed back
                    // in place of a result.
                    result = default(TResult);
                    exception = ex;
                }

                return true;
            }
            else
            {
                exception = null;
                result = default(TResult);

                return false;
            }
        }
    }
}
