using System;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Nito.AsyncEx;

namespace Prinonor.Common.Util
{
    /// <summary>
    /// Ein Wrapper um AsyncLock, um einfach eine asynchrone Operation sicher und nur ein einziges Mal für die Lebensdauer
    /// dieses AsyncAtomicFields auszuführen
    /// <see cref="AtomicField{T}"/>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncAtomicField<T> where T : class
    {
        private readonly AsyncLock _lock = new AsyncLock();
        private readonly Func<Task<T>> _creationFunction;
        private T _value;
        
        public AsyncAtomicField(Func<Task<T>> creationFunction = null)
        {
            _creationFunction = creationFunction;
        }

        public async Task<T> GetOrCreate(Func<Task<T>> creationFunctionOverwrite = null)
        {
            // Only one caller runs a creation at a time. The others wait and then receive the
            // value it stored.
            using (await _lock.LockAsync().ConfigureAwait(false))
            {
                var value = _value;
                if (value == null)
                {
                    // The override is used only while no value exists. An existing value is
                    // returned unchanged.
                    var createdValue = await (creationFunctionOverwrite ?? _creationFunction ??
                                              throw new NullReferenceException(
                                                  "AtomicField has no current value and no creation function to create one!"))().AnyContext();
                    // A creation that throws or returns null leaves the field empty, so the next
                    // call tries again.
                    _value = createdValue ?? throw new NullReferenceException("Eine Erstellungsfunktion hat den ungültigen Wert null zurückgegeben!");
                }
                
                return _value;
            }
        }

        /// <summary>
        /// Gibt den aktuellen Wert dieses Atomfeldes zurück ohne eine Erstellung eines Wertes zu versuchen
        /// </summary>
        /// <returns></returns>
        public T Peek()
        {
            // Reads without taking the lock, so it returns null while a creation is still running.
            return _value;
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
