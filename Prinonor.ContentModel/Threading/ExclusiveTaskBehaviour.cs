namespace Prinonor.ContentModel.Threading
{
    /// <summary>
    /// Behaviour of ExclusiveTask(...) method to handle an ongoing execution of the exclusive task.
    /// </summary>
    public enum ExclusiveTaskBehaviour
    {
        /// <summary>
        /// IgnoreWhileRunning is the zero value and so the enum default.
        /// </summary>
        IgnoreWhileRunning,
        CancelPreviousRun
    }
}
