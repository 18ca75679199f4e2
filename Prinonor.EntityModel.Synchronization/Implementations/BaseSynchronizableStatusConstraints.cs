/*
 * Resolves status name strings to SynchronizableStatus objects from a fixed valid set, then checks
 * or applies transitions on an entity's SyncStatus string. Each public overload resolves its names
 * through StatusWithIdentifier and ends in the abstract IsTransitionToStatusValid(current, new),
 * which holds the actual transition rule in each subclass. TransitionToStatus throws when a
 * transition is rejected, while TryTransitionToStatus reports it as a result value. Both write
 * only the new status's Identifier back to the entity.
 */
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.EntityModel.Synchronization.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public abstract class BaseSynchronizableStatusConstraints : ISynchronizableStatusConstraints
    {
        public ISet<SynchronizableStatus> ValidStatus { get; protected set; }

        /// <summary>
        /// Leaves ValidStatus null, so a subclass using this constructor must assign it before any
        /// lookup; otherwise the LINQ calls in StatusWithIdentifier throw on the null source.
        /// </summary>
        protected BaseSynchronizableStatusConstraints()
        {
        }

        protected BaseSynchronizableStatusConstraints(ISet<SynchronizableStatus> validStatus)
        {
            SimpleContracts.RequiresNotNull(validStatus, nameof(validStatus));

            // Copied to a list only so the exception can report the index of the first null
            // element. The caller's set itself is stored, by reference.
            var validStatusList = validStatus.ToList();
            for (var i = 0; i < validStatusList.Count; i++)
            {
                if (validStatusList[i] == null)
                {
                    throw new ArgumentNullException(
                        $"{nameof(validStatus)}[{i}]",
                        $"The status at index {i} is null");
                }
            }

            ValidStatus = validStatus;
        }

        public SynchronizableStatus StatusWithIdentifier(string statusName)
        {
            SynchronizableStatus newStatus;
            // A null name resolves to the first status with Insertion semantics, so an entity
            // whose SyncStatus was never set counts as newly inserted.
            if (statusName == null)
            {
                Logger.Error("Found null statusName! Defaulting to insert!");
                newStatus = ValidStatus.FirstOrDefault(s => s.Semantic == SynchronizationSemantics.Insertion);
            }
            else
            {
                // Matching is by exact string equality on Identifier.
                newStatus = ValidStatus.FirstOrDefault(s => s.Identifier.Equals(statusName));
            }

            // Reached for an unknown name, and also for a null name when the set holds no status
            // with Insertion semantics.
            if (newStatus == null)
            {
                throw new InvalidStatusException("No status with identifier " + statusName + " found");
            }

            return newStatus;
        }

        public bool IsTransitionToStatusValid(ISynchronizable entity, string newStatusName)
        {
            SimpleContracts.RequiresNotNull(entity, nameof(entity));
            SimpleContracts.RequiresNotNull(newStatusName, nameof(newStatusName));

            var newStatus = StatusWithIdentifier(newStatusName);

            return IsTransitionToStatusValid(entity, newStatus);
        }

        private bool IsTransitionToStatusValid(ISynchronizable entity, SynchronizableStatus newStatus)
        {
            SimpleContracts.RequiresNotNull(entity, nameof(entity));
            SimpleContracts.RequiresNotNull(newStatus, nameof(newStatus));

            // The entity's current status string goes through the same lookup, so a null
            // SyncStatus is read as the Insertion status.
            var currentStatus = StatusWithIdentifier(entity.SyncStatus);
            return IsTransitionToStatusValid(currentStatus, newStatus);
        }

        public bool IsTransitionToStatusValid(string currentStatusName, string newStatusName)
        {
            SimpleContracts.RequiresNotNull(currentStatusName, nameof(currentStatusName));
            SimpleContracts.RequiresNotNull(newStatusName, nameof(newStatusName));

            var currentStatus = StatusWithIdentifier(currentStatusName);
            var newStatus = StatusWithIdentifier(newStatusName);
            return IsTransitionToStatusValid(currentStatus, newStatus);
        }

        public abstract bool IsTransitionToStatusValid(SynchronizableStatus currentStatus, SynchronizableStatus newStatus);

        /// <inheritdoc />
        public void TransitionToStatus(ISynchronizable entity, string newStatus)
        {
            // Unlike the string overload of IsTransitionToStatusValid, this does not reject a null
            // name; a null name resolves to the Insertion status.
            TransitionToStatus(entity, StatusWithIdentifier(newStatus));
        }

        /// <inheritdoc />
        public void TransitionToStatus(ISynchronizable entity, SynchronizableStatus newStatus)
        {
            // Staying in the same status is still checked against the rule. Under the default
            // transition table, "ok" to "ok" maps to Unmodified→Unmodified, which is not allowed,
            // so this throws.
            if (!IsTransitionToStatusValid(entity, newStatus))
            {
                throw new StatusConstraintViolationException($"A transition from {entity.SyncStatus} to {newStatus.Identifier} is not valid for {entity.GetType().Name} with entity {entity}");
            }

            entity.SyncStatus = newStatus.Identifier;
        }

        /// <inheritdoc />
        public SyncStatusTransition TryTransitionToStatus(ISynchronizable entity, SynchronizableStatus newStatus)
        {
            // Equal identifiers return NoChange before the rule is consulted, so staying in a
            // status never reports Invalid. For example, an entity in "update" targeted at
            // "update" gets NoChange even though the default table has no Update→Update.
            if (entity.SyncStatus == newStatus.Identifier)
            {
                return SyncStatusTransition.NoChange;
            }

            if (!IsTransitionToStatusValid(entity, newStatus))
            {
                return SyncStatusTransition.Invalid;
            }

            // Only the identifier string is stored; the entity keeps no reference to the status
            // object.
            entity.SyncStatus = newStatus.Identifier;
            return SyncStatusTransition.Changed;
        }
    }
}
