// Stand-in for MvvmCross's IoC entry point (MvvmCross.Mvx): a registry of singletons by interface.
using System;
using System.Collections.Concurrent;

namespace MvvmCross
{
    public static class Mvx
    {
        private static readonly ConcurrentDictionary<Type, object> Singletons = new ConcurrentDictionary<Type, object>();

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Singletons[typeof(TInterface)] = instance;
        }

        public static bool TryResolve<TInterface>(out TInterface resolved) where TInterface : class
        {
            // Only instances passed to RegisterSingleton resolve here, while MvvmCross's container
            // also constructs registered types.
            resolved = Singletons.TryGetValue(typeof(TInterface), out var instance) ? (TInterface) instance : null;
            return resolved != null;
        }
    }
}
