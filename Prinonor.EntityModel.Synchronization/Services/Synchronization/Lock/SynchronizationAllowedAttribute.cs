/*
 * Marker attribute for classes only, with no members.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SynchronizationAllowedAttribute : Attribute
    {
        
    }
}
