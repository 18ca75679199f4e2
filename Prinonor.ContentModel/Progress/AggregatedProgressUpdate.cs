/*
 * Combines several weighted progress sources into one completion value and one count of finished
 * steps. Each AddProgress call registers a feeder and hands it back to the caller. Report, called
 * with a feeder's update, recomputes the weighted average and the completed count from all
 * feeders. It then raises ProgressChanged with this object as both sender and argument.
 */
using System;
using System.Collections.Generic;
using Prinonor.ContentModel.Progress.Internal;

namespace Prinonor.ContentModel.Progress
{
    public class AggregatedProgressUpdate : IAggregatedProgressUpdate
    {
        private readonly IList<AggregatedProgressFeeder> _feeders = new List<AggregatedProgressFeeder>();

        public double Completion { get; private set; }

        /// <summary>
        /// With no feeders registered, both counts are 0, so this is already true.
        /// </summary>
        public bool Complete => CompletedStepsCount == TotalStepsCount;

        /// <summary>
        /// Each registered feeder counts as one step, whatever its weight.
        /// </summary>
        public int TotalStepsCount => _feeders.Count;
        public int CompletedStepsCount { get; private set; }

        public IProgress<ICompletableProgressUpdate> AddProgress(float weight = 1.0f)
        {
            return AddFeeder(new AggregatedProgressFeeder(this, weight));
        }

        public IProgress<ICompletableProgressUpdate> AddProgress<T>(System.Progress<T> progressReporter, float weight = 1.0f) where T : ICompletableProgressUpdate
        {
            return AddFeeder(new WrappingProgressFeeder<T>(this, progressReporter, weight));
        }

        private IProgress<ICompletableProgressUpdate> AddFeeder(AggregatedProgressFeeder feeder)
        {
            _feeders.Add(feeder);
            return feeder;
        }

        internal void Report(ICompletableProgressUpdate feeder)
        {
            // State is recomputed before the event fires, so handlers read the values that include
            // this update.
            UpdateState();

            ProgressChanged?.Invoke(this, this);
        }

        private void UpdateState()
        {
            var completedCount = 0;
            double weight = 0;
            double feederCompletionSum = 0;

            foreach (var feeder in _feeders)
            {
                if (feeder.Complete) completedCount++;
                
                // Weighted mean: with weights 1 and 3 and completions 0.5 and 1.0, the sum is 0.5
                // + 3.0 = 3.5, and the weight is 4, so Completion is 0.875.
                feederCompletionSum += feeder.Completion * feeder.Weight;
                weight += feeder.Weight;
            }

            Completion = feederCompletionSum / weight;
            CompletedStepsCount = completedCount;
        }

        public event EventHandler<IAggregatedProgressUpdate> ProgressChanged;
    }
}
