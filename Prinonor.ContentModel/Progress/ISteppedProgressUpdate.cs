namespace Prinonor.ContentModel.Progress
{
    /// <summary>
    /// Provides access to a progress reporting mechanism where a 'description' can be given plus the number of steps completed out of the total steps to complete.
    /// </summary>
    public interface ISteppedProgressUpdate : ICompletableProgressUpdate
    {
        /// <summary>
        /// Gets total steps count that should eventually complete.
        /// </summary>
        int TotalStepsCount { get; }

        /// <summary>
        /// Gets the completed steps count, i.e. 'work done so far.'
        /// </summary>
        int CompletedStepsCount { get; }
    }
}
