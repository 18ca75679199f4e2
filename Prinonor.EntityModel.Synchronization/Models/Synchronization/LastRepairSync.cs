/*
 * Records when each synchronized type was last repaired, keyed in SQLite by the type's full name,
 * while the resolved Type is held only in memory.
 */
using System;
using System.Runtime.CompilerServices;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Synchronization
{
    public class LastRepairSync
    {
        /// <summary>
        /// Name of the FullName of the SyncType
        /// </summary>
        [PrimaryKey]
        public virtual string TypeName
        {
            get => SyncType?.FullName;
            set
            {
                // Given a name without an assembly, Type.GetType searches only the calling
                // assembly and the core library, so each loaded assembly is tried next; if none
                // matches, SyncType becomes null and TypeName then reads back null.
                var type = Type.GetType(value);
                if (type == null)
                {
                    var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assembly in loadedAssemblies)
                    {
                        type = assembly.GetType(value);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                SyncType = type;
            }
        }

        public virtual DateTime LasRepairedAt { get; set; }

        [Ignore]
        public virtual Type SyncType { get; set; }
    }
}
