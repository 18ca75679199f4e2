using System;

namespace Prinonor.Common.Util
{
    /// <summary>
    /// Ein Wrapper, um einfach Initializationsblöcke zu schreiben und synchonisiert arbeiten zu können - Nachteil: Keine gleichzeitige
    /// asynchrone Ausführung der GetOrCreate-Methoden möglich.
    /// <see cref="AsyncAtomicField{T}"/> für dieses Feature.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AtomicField<T> where T : class
    {
        private readonly object _lock = new object();
        private readonly Func<T> _creationFunction;
        private T _value;

        public AtomicField(Func<T> creationFunction = null)
        {
            _creationFunction = creationFunction;
        }

        public T GetOrCreate(Func<T> creationFunctionOverwrite = null)
        {
            // The creation function runs while the lock is held. Concurrent callers block until it
            // returns and then share its result.
            lock (_lock)
            {
                var value = _value;
                if (value == null)
                {
                    // The override only matters while the field is empty.
                    var createdValue = (creationFunctionOverwrite ?? _creationFunction ?? throw new NullReferenceException(
                                            "AtomicField has no current value and no creation function to create one!"))();
                    // If creation throws or returns null, the field stays empty and the next call
                    // retries.
                    _value = createdValue ?? throw new NullReferenceException("Eine Erstellungsfunktion hat den ungültigen Wert null zurückgegeben!");
                }

                return _value;
            }
        }

        /// <summary>
        /// Stellt das Atomfeld auf seinen anfänglichen Zustand zurück, sodass der folgende Aufruf von <see cref="GetOrCreate"/>
        /// den Wert erneut erstellt
        /// </summary>
        public void Clear()
        {
            lock (_lock)
                _value = null;
        }
    }
}
