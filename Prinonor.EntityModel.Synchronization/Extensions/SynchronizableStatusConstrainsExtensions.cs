/*
 * Helpers that find statuses in a constraint set by synchronization semantic: all matches, the
 * first match, or a first match that must exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinonor.EntityModel.Synchronization.Exceptions;

namespace Prinonor.EntityModel.Synchronization.Extensions
{
    public static class SynchronizableStatusConstrainsExtensions
    {
        public static IList<SynchronizableStatus> StatusWithSemantics(this ISynchronizableStatusConstraints constraints, SynchronizationSemantics semantic)
        {
            return constraints.ValidStatus.Where(status => status.Semantic.Equals(semantic)).ToList();
        }

        /// <summary>
        /// Returns null when nothing matches. ValidStatus is an ISet, so which match counts as
        /// first follows that set's enumeration order.
        /// </summary>
        public static SynchronizableStatus FirstStatusWithSemantics(this ISynchronizableStatusConstraints constraints,
            SynchronizationSemantics semantic)
        {
            return constraints.ValidStatus.FirstOrDefault(status => status.Semantic.Equals(semantic));
        }
        
        /// <summary>
        /// Throws SynchronizationSemanticException instead of returning null.
        /// SyncStateEntityRepository relies on this to fail at construction time.
        /// </summary>
        public static SynchronizableStatus EnforceFirstStatusWithSemantics(this ISynchronizableStatusConstraints constraints,
            SynchronizationSemantics semantic)
        {
            var result = constraints.FirstStatusWithSemantics(semantic);
            if (result is null) throw new SynchronizationSemanticException($"Found no synchronization status with {semantic} semantic in status constraints");
            return result;
        }
    }
}
