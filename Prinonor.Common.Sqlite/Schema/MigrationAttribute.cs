using System;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Attribute indicating the target database version of a data model type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MigrationAttribute : Attribute
    {
        public uint TargetVersion { get; }

        /// <summary>
        /// Only applicable to classes; the version is unsigned, so it can never be negative.
        /// </summary>
        public MigrationAttribute(uint targetVersion)
        {
            TargetVersion = targetVersion;
        }
    }
}
