/*
 * A thread-safe integer counter that tells an optional callback the new value after every
 * increment, decrement or reset.
 */
using System;
using System.Threading;

namespace Prinonor.ContentModel.Threading
{
    public class InterlockedCounter
    {
        private int _value;
        private readonly Action<int> _callback;

        public InterlockedCounter(Action<int> callback = null, int initialValue = 0)
        {
            _value = initialValue;
            _callback = callback;
        }

        public int Value => _value;
        
        /// <summary>
        /// Only positive counts are a value; zero and negative counts give false.
        /// </summary>
        public bool HasValue => _value > 0;

        public int Increment()
        {
            var result = Interlocked.Increment(ref _value);
            // The callback runs outside any lock, so with concurrent changes the callbacks can
            // arrive in a different order than the values were produced.
            Callback(result);
            return result;
        }

        public static InterlockedCounter operator ++(InterlockedCounter c)
        {
            // The operator changes this same instance and returns it, so both c++ and ++c change
            // the counter for every holder of the reference.
            c.Increment();
            return c;
        }
        
        public static InterlockedCounter operator --(InterlockedCounter c)
        {
            c.Decrement();
            return c;
        }

        public int Decrement()
        {
            var result = Interlocked.Decrement(ref _value);
            Callback(result);
            return result;
        }

        public void Reset()
        {
            Exchange(0);
        }

        private void Exchange(int value)
        {
            Interlocked.Exchange(ref _value, value);
            Callback(value);
        }

        private void Callback(int value)
        {
            _callback?.Invoke(value);
        }
    }
}
