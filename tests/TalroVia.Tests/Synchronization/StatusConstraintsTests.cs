/*
 * Checks the status constraints resolved for PullSyncTests.Fruit: three transitions are accepted,
 * two are rejected, and an unknown target status throws.
 */
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Exceptions;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Xunit;

namespace TalroVia.Tests.Synchronization
{
    public class StatusConstraintsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so this is resolved once per test.
        /// </summary>
        private readonly ISynchronizableStatusConstraints _constraints =
            SynchronizationConstants.StatusConstraintsCollection.ConstraintsForSynchronizable<PullSyncTests.Fruit>();

        [Fact]
        public void OnlyTheDefaultTransitionsAreValid()
        {
            Assert.True(_constraints.IsTransitionToStatusValid("insert", "ok"));
            Assert.True(_constraints.IsTransitionToStatusValid("ok", "delete"));
            Assert.True(_constraints.IsTransitionToStatusValid("update", "ok"));
            // Checked outcomes: delete cannot go back to ok, and insert cannot go straight to
            // delete.
            Assert.False(_constraints.IsTransitionToStatusValid("delete", "ok"));
            Assert.False(_constraints.IsTransitionToStatusValid("insert", "delete"));
        }

        [Fact]
        public void AnUnknownStatusIsRejected()
        {
            // A throw, not false, marks an unknown status name as distinct from a disallowed
            // transition.
            Assert.Throws<InvalidStatusException>(() => _constraints.IsTransitionToStatusValid("ok", "archived"));
        }
    }
}
