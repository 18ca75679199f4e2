using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prinonor.Common.Types
{
    public static class ReflectionMagic
    {
        public static IEnumerable<T> GetEnumerableOfType<T>(params object[] constructorArgs) 
            where T : class
        {
            // Instantiates every public, concrete, strict subclass of T from T's own assembly,
            // passing the same arguments to each. T itself is excluded. ToList creates all
            // instances at once, and a subclass without a matching constructor makes the whole
            // call throw MissingMethodException.
            return typeof(T).GetTypeInfo().Assembly.ExportedTypes
                .Where(myType => myType.GetTypeInfo().IsClass && !myType.GetTypeInfo().IsAbstract && myType.GetTypeInfo().IsSubclassOf(typeof(T)))
                .Select(type => (T) Activator.CreateInstance(type, constructorArgs))
                .ToList();
        }

        public static IEnumerable<Type> GetTypesWith<TAttribute>(this IEnumerable<Assembly> assemblies, bool inherit, Func<TypeInfo, bool> filter = null)
            where TAttribute : Attribute
        {
            return GetTypeInfosForTypesWith<TAttribute>(assemblies, inherit, filter)
                .Select(ti => ti.AsType());
        }

        /// <summary>
        /// The query is lazy: it runs, and the filter is called, only when enumerated. DefinedTypes
        /// also yields non-public and nested types.
        /// </summary>
        public static IEnumerable<TypeInfo> GetTypeInfosForTypesWith<TAttribute>(IEnumerable<Assembly> assemblies, bool inherit, Func<TypeInfo, bool> filter = null)
            where TAttribute : Attribute
        {
            return from a in assemblies.SelectMany(a => a.DefinedTypes, (a, ti) => new {a, ti})
                where a.ti.IsDefined(typeof(TAttribute), inherit)
                where filter == null || filter(a.ti)
                select a.ti;
        }

        /// <summary>
        /// These are prefix matches including the dot. "Microsoft.CSharp" matches, but an assembly
        /// named exactly "Microsoft" does not.
        /// </summary>
        public static string[] KnownSystemAssemblyNamespaces = new[]
        {
            "Xamarin.",
            "Mono.",
            "Microsoft."
        };
        
        /// <summary>
        /// These are exact, case-sensitive name matches, unlike the prefixes above.
        /// </summary>
        public static string[] KnownSystemAssemblyNames = new[]
        {
            "System",
            "mscorlib",
            "Java.Interop"
        };
        
        public static IEnumerable<System.Reflection.Assembly> CollectLoadedAssemblies(Func<Assembly, bool> filter)
        {
            // AppDomain is reached by reflection through the core library. Where that library has
            // no System.AppDomain type, GetType returns null and this line throws
            // NullReferenceException.
            var appDomain = typeof(string).GetTypeInfo().Assembly.GetType("System.AppDomain")
                .GetRuntimeProperty("CurrentDomain").GetMethod.Invoke(null, new object[] { });
                
            var mri = appDomain.GetType().GetRuntimeMethod("GetAssemblies", new System.Type[] { });
            Assembly[] loadedAssemblies = mri.Invoke(appDomain, new object[] { }) as Assembly[];

            // The filter runs lazily, each time the result is enumerated.
            return filter != null
                ? loadedAssemblies.Where(filter)
                : loadedAssemblies;
        }

        public static IEnumerable<Assembly> CollectLoadedAssemblies()
        {
            // By default, dynamic assemblies and assemblies matching the known system lists are
            // dropped.
            return CollectLoadedAssemblies(asm => !IsDynamicOrKnownSystemAssembly(asm));
        }

        public static bool IsDynamicOrKnownSystemAssembly(Assembly asm)
        {
            return IsDynamicAssembly(asm) || IsKnownSystemAssembly(asm);
        }
        
        public static bool IsDynamicAssembly(Assembly asm)
        {
            return asm.IsDynamic;
        }
        
        public static bool IsKnownSystemAssembly(Assembly asm)
        {
            var name = asm.GetName().Name;
            
            return KnownSystemAssemblyNamespaces.Any(n => name.StartsWith(n, System.StringComparison.Ordinal)) ||
                   KnownSystemAssemblyNames.Any(n => name.Equals(n, System.StringComparison.Ordinal));
        }

        /// <summary>
        /// Lässt anwendungsspezifische Assembly-Typen reflektieren, sodass alle erstellbaren Typen, die auf ``TAssignableType``
        /// zugewiesen werden können, zurückgegeben werden. Nützlich für zum Beispiel einen AdapterResolver.
        /// </summary>
        /// <param name="assemblies"></param>
        /// <returns></returns>
        public static IList<TypeInfo> GetCreatableTypesAssignableTo<TAssignableType>(params Assembly[] assemblies) {
            return GetCreatableTypesAssignableTo(typeof(TAssignableType), assemblies);
        }

        public static IList<TypeInfo> GetCreatableTypesAssignableTo(Type assignableType, params Assembly[] assemblies) {
            // Any declared constructor counts, private ones included, so Activator may still fail
            // on a returned type. The assignable type itself is included when it is concrete.
            return assemblies
                .SelectMany(assembly => assembly.DefinedTypes.Where(t => assignableType.GetTypeInfo().IsAssignableFrom(t)))
                .Where(t => !t.IsAbstract && !t.IsInterface && t.DeclaredConstructors != null && t.DeclaredConstructors.Any())
                .ToList();
        }

        /// <summary>
        /// Überprüft, ob ein bestimmter Typ (<code>subclass</code>) von einem generischen Typ (<code>genericType</code>) ableitet.
        /// </summary>
        /// <param name="subclass">Der Typ, der überprüft werden soll.</param>
        /// <param name="genericType">Der generische Typ, gegen den überprüft werden soll. <code>genericType</code> muss ein generischer
        /// klar definierter Typ sein.</param>
        /// <returns></returns>
        public static bool IsSubclassOfGenericType(this Type subclass, Type genericType)
        {
            Type _;
            return TryFindConstructedGenericTypeForType(subclass, genericType, out _);
        }

        /// <summary>
        /// Überprüft, ob ein Typ auf eine den Typ <code>generic</code> assoziierte Klasse ableitet, und speichert die gefundene
        /// Klasse im out-Parameter <code>constructedBase</code>.
        /// 
        /// Veranschaulichung: <code>abstract RefinedBaseClass : GenericBaseClass{MyClass}; class MyClass : RefinedBaseClass; TryFindConstructedGenericTypeForType(typeof(MyClass), typeof(GenericBaseClass), out type)</code> speichert
        /// in <code>type</code> den Wert <code>GenericBaseClass{MyClass}</code>.
        /// </summary>
        /// <param name="interest">Der Typ, der auf den Typ <code>generic</code> überprüft wird.</param>
        /// <param name="generic">Der generische Typ, der analysiert wird. <code>generic</code> muss ein generischer klar definierter Typ sein.</param>
        /// <param name="constructedBase">Eine out-Variable, die, wenn eine Ableitung gefunden wird, auf den gefundenen Typ
        /// im Ableitungsbaum zeigt. Dieser Typ ist stets ein konstruierter generischer Typ.</param>
        /// <returns></returns>
        public static bool TryFindConstructedGenericTypeForType(this Type interest, Type generic,
            out Type constructedBase)
        {
            SimpleContracts.RequiresNotNull(interest, nameof(interest));
            SimpleContracts.RequiresNotNull(generic, nameof(generic));
            SimpleContracts.Requires(generic.GetTypeInfo().IsGenericTypeDefinition, "Value given for generic isn't a generic type definition.");

            // The type itself counts as a match, e.g. GenericBaseClass<int> matches
            // GenericBaseClass<>.
            if (interest.IsConstructedGenericType && interest.GetGenericTypeDefinition() == generic)
            {
                constructedBase = interest;
                return true;
            }

            // Only the base-class chain is walked. Interfaces are never checked, so List<int> does
            // not match IList<>.
            for (var baseType = interest.GetTypeInfo().BaseType;
                baseType != null;
                baseType = baseType.GetTypeInfo().BaseType)
            {
                if (baseType.IsConstructedGenericType && baseType.GetGenericTypeDefinition() == generic)
                {
                    // The nearest match in the chain wins.
                    constructedBase = baseType;
                    return true;
                }
            }

            constructedBase = null;
            return false;
        }

        /// <summary>
        /// Gives default(T) for a runtime Type: null for a null type, reference types and
        /// Nullable&lt;T&gt;, and a zeroed instance for other value types.
        /// </summary>
        public static object CreateDefault(this Type type)
        {
            if (type?.GetTypeInfo().IsValueType != true)
            {
                return null;
            }
        
            // Nullable<T> is a value type whose default is null, so it is handled before
            // Activator.
            if (Nullable.GetUnderlyingType(type) != null)
            {
                return null;
            }

            return Activator.CreateInstance(type);
        }
    }
}
