using System;

namespace Prinonor.ContentModel.Progress.Internal
{
    /// <summary>
    /// A child progress of an <see cref="AggregatedProgressUpdate"/>: keeps the last reported completion and hands each report on to its parent.
    /// </summary>
    internal class AggregatedProgressFeeder : IProgress<ICompletableProgressUpdate>, ICompletableProgressUpdate
    {
        private readonly AggregatedProgressUpdate _parent;

        public float Weight { get; }
        public double Completion { get; private set; }
        public bool Complete { get; private set; }

        public AggregatedProgressFeeder(AggregatedProgressUpdate parent, float weight)
        {
            _parent = parent;
            Weight = weight;
        }

        public virtual void Report(ICompletableProgressUpdate value)
        {
            // State is stored before the parent is notified, so the parent reads this feeder's new
            // values.
            Completion = value.Completion;
            Complete = value.Complete;
            _parent.Report(this);
        }
    }

    /// <summary>
    /// A child progress that also reports each update to the progress reporter it wraps.
    /// </summary>
    internal class WrappingProgressFeeder<T> : AggregatedProgressFeeder where T : ICompletableProgressUpdate
    {
        private readonly IProgress<T> _progressReporter;

        public WrappingProgressFeeder(AggregatedProgressUpdate parent, IProgress<T> progressReporter, float weight)
            : base(parent, weight)
        {
            _progressReporter = progressReporter;
        }

        public override void Report(ICompletableProgressUpdate value)
        {
            base.Report(value);
            // Forwarded after the parent update. The cast throws InvalidCastException when the
            // report is not a T.
            _progressReporter.Report((T) value);
        }
    }
}
