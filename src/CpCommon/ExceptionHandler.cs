/*
 * Runs a function or an action inside a try block and returns an object that holds either its
 * value or the caught exception; the action form goes through the function form.
 */
using System;

namespace CpCommon
{
    /// <summary>
    /// Runs a delegate and keeps any exception it throws instead of letting it pass.
    /// </summary>
    public static class ExceptionHandler
    {
        public class TryResult
        {
            /// <summary>
            /// Success is derived only from Exception being null, so assigning Exception is the one
            /// way to mark a failure.
            /// </summary>
            public bool Succeeded { get { return !HasException; } }
            public bool HasException { get { return Exception != null; } }
            public Exception Exception { get; set; } = null;
        }

        public class TryResultT<T> : TryResult
        {
            public T Result { get; set; } = default(T);
        }

        public static TryResultT<T> TryFunc<T>(Func<T> func)
        {
            var result = new TryResultT<T>();
            try
            {
                result.Result = func();
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        public static TryResult TryAction(Action action)
        {
            // The action is wrapped in a function returning true so it shares the same catch; the
            // true value is discarded.
            return TryFunc<bool>(() => { action(); return true; });
        }
    }
}
