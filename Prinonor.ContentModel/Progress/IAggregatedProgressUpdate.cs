using System;

namespace Prinonor.ContentModel.Progress
{
    /// <summary>
    /// Provides access to a progress reporting mechanism where 'child' progress reporters can be added, allowing the completion toward each as a weighted contribution to this aggregated progress update.
    /// </summary>
    public interface IAggregatedProgressUpdate : ISteppedProgressUpdate, ICompletableProgressUpdate
    {
        /// <summary>
        /// Raised when the any one of the added progress reporters report progress.
        /// </summary>
        event EventHandler<IAggregatedProgressUpdate> ProgressChanged;

        /// <summary>
        /// Creates a progress reporter which must report a progress state adhering to ICompletableProgress. N.B. the CompletedStepsCount and TotalStepsCount are ignored entirely.
        /// </summary>
        /// <param name="weight">The weight of this child progress in relation to all other added progress reporter; a default value of 1.0 applies by default.</param>
        /// <returns>An IProgress mechanism ready for use by 'child' work with the weight specified.</returns>
        IProgress<ICompletableProgressUpdate> AddProgress(float weight = 1.0f);

        /// <summary>
        /// Creates a progress reporter which must derive from ICompletableProgress, which reports progress as a description and a discreet number of completed steps from a total number of steps. N.B. these are ignored by the aggregated progress report and only the progress completion percentage is used in this aggregated progress report.
        /// </summary>
        /// <typeparam name="T">The type of progress being reported.</typeparam>
        /// <param name="progressReporter">The actual progress reporter.</param>
        /// <param name="weight">The weight of this child progress in relation to all other added progress reporter; a default value of 1.0 applies by default.</param>
        /// <returns>An IProgress mechanism ready for use by 'child' work with the weight specified.</returns>
        IProgress<ICompletableProgressUpdate> AddProgress<T>(Progress<T> progressReporter, float weight = 1.0f) where T : ICompletableProgressUpdate;
    }
}
