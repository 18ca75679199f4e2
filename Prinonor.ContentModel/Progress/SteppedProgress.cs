using System;
using System.Threading;

namespace Prinonor.ContentModel.Progress
{
    /// <summary>
    /// Meldet den Fortschritt einer Aufgabe aus einer festen Zahl von Schritten: Start() meldet Schritt 0, jedes Next() den nächsten,
    /// SubProgress den Fortschritt innerhalb des aktuellen Schritts.
    /// </summary>
    public class SteppedProgress
    {
        private readonly int _totalSteps;
        private readonly IProgress<ProgressState> _progress;
        private int _currentStep;

        public SteppedProgress(int totalSteps, IProgress<ProgressState> progress)
        {
            _totalSteps = totalSteps;
            _progress = progress;
        }

        public void Start()
        {
            // Start resets the counter, so a reused instance reports from step 0 again.
            Interlocked.Exchange(ref _currentStep, 0);
            _progress?.Report(new ProgressState(0, _totalSteps));
        }

        public void Next()
        {
            // Increment returns the new value, so the first Next() after Start() reports step 1.
            _progress?.Report(new ProgressState(Interlocked.Increment(ref _currentStep), _totalSteps));
        }

        public void SubProgress(ProgressState subState)
        {
            // The sub-state is reported as the only sub-state of the current step; the step count
            // does not advance.
            _progress?.Report(new ProgressState(_currentStep, _totalSteps, new[] {subState}));
        }
    }

    /// <summary>
    /// Reports the progress within the current step of a <see cref="SteppedProgress"/>.
    /// </summary>
    public class SteppedSubProgress : IProgress<ProgressState>
    {
        private readonly SteppedProgress _steps;

        public SteppedSubProgress(SteppedProgress steps)
        {
            _steps = steps;
        }

        public void Report(ProgressState value) => _steps.SubProgress(value);
    }
}
