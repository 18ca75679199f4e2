using System;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Event object indiciating that some step in the process of schema migration is finished
    /// </summary>
    public class SchemaMigrationProgressUpdate
    {
        private int _totalStepsCount;
        private int _completedStepsCount;

        /// <summary>
        /// The total number ot steps that needs to be complete in order to be finihsed with the migration
        /// </summary>
        public int TotalStepsCount
        {
            get => _totalStepsCount;
            private set
            {
                if(value < 0) throw new ArgumentException();

                _totalStepsCount = value;
            }
        }

        ///  <summary>
        /// The current number of steps that are already completed
        /// </summary>
        public int CompletedStepsCount 
        {
           get => _completedStepsCount;
            set
            {
                // Valid range is 0 to TotalStepsCount inclusive.
                if (value < 0 || value > TotalStepsCount) throw new ArgumentException();
                
                _completedStepsCount = value;
            }
        }

        public SchemaMigrationProgressUpdate(int totalStepsCount, int completedStepsCount = 0)
        {
            // The total must be assigned before the completed count, because the completed count
            // is checked against it; assigned in the other order, any nonzero completed count
            // would throw.
            _totalStepsCount = totalStepsCount;
            CompletedStepsCount = completedStepsCount;
        }

        /// <summary>
        /// Complete one step and return this instance for fluent API completing the migration
        /// </summary>
        public SchemaMigrationProgressUpdate CompleteStep()
        {
            // Throws ArgumentException once every step is already complete, leaving the count
            // unchanged.
            CompletedStepsCount++;
            return this;
        }
    }
}
