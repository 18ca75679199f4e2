/*
 * Finds ORM model types: the public types of an assembly that carry the table attribute. The
 * result is a deferred LINQ query, evaluated again each time it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinonor.Common.Debugging;
using Prinonor.Common.Mono;
using Prinonor.Common.Sqlite.Database;
using SQLite;


namespace Prinonor.Common.Sqlite.Utils
{
	public static class ModelsDiscovery
	{
		public static IEnumerable<Type> Discover(Assembly referenceAssembly)
		{
			IEnumerable<Type> tables =
					referenceAssembly.ExportedTypes.Where(HasTableAttribute);

			return tables;
		}

		public static bool HasTableAttribute(Type type)
		{
			return type.GetTypeInfo().GetCustomAttribute<TableAttribute>() != null;
		}
	}
}
