using System.Collections.Generic;

namespace Prinonor.ContentModel.Progress
{
    /// <summary>
    /// Fortschritt einer Aufgabe: aktueller Schritt von insgesamt TotalSteps, optional mit den Fortschritten der Teilaufgaben.
    /// </summary>
    public class ProgressState
    {
        public int CurrentStep { get; }
        public int TotalSteps { get; }
        public IReadOnlyList<ProgressState> SubStates { get; }

        public ProgressState(int currentStep, int totalSteps, IReadOnlyList<ProgressState> subStates = null)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            // A missing list becomes an empty array, so readers of SubStates never see null.
            SubStates = subStates ?? new ProgressState[0];
        }

        /// <summary>
        /// Only the step counts are shown; sub-states are left out of the text.
        /// </summary>
        public override string ToString() => $"{CurrentStep}/{TotalSteps}";
    }
}
