using System;

namespace Prinonor.ContentModel
{
    /// <summary>
    /// Provides an object version.
    /// </summary>
    /// <typeparam name="T">The type of the version.</typeparam>
    public interface IVersioned<T> where T : System.IComparable<T>
    {
        /// <summary>
        /// Gets the version of this object.
        /// </summary>
        T Version { get; }
    }
}
