namespace Prinonor.ContentModel.Progress
{
    /// <summary>
    /// Represents a progress reporting mechanism which should report the completion as a percentage from 0.0f to 1.0f.
    /// </summary>
    public interface ICompletableProgressUpdate
    {
        /// <summary>
        /// The percentage completion from 0.0f to 1.0f.
        /// </summary>
        double Completion { get; }

        /// <summary>
        /// Determines whether this progress reporter has completed or not.
        /// </summary>
        bool Complete { get; }
    }
}
