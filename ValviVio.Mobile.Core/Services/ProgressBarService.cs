/*
 * Keeps a fractional progress value, normally between 0 and 1, and raises PropertyChanged for
 * ProgressBarValue after every change. Setup should come first, since it fixes the per-step
 * fraction that the step methods add.
 */
using System.ComponentModel;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Core.Services
{
    public class ProgressBarService : IProgressBarService
    {
        private double _increase;

        public event PropertyChangedEventHandler PropertyChanged;

        public double ProgressBarValue { get; private set; }

        public void Setup(int expectedStepsCount)
        {
            // With 4 expected steps the increase is 0.25, so three OneStepCompleted calls give
            // 0.75.
            _increase = 1.0 / expectedStepsCount;
            Reset();
        }

        public void Reset()
        {
            ProgressBarValue = 0;
            ProgressionChanged();
        }

        public void OneStepCompleted() => StepsCompleted(1);

        public void StepsCompleted(int nbSteps)
        {
            // The sum is not capped, so reporting more steps than were set up pushes the value
            // above 1.
            ProgressBarValue += this._increase * nbSteps;
            ProgressionChanged();
        }

        public void MarkAsCompleted()
        {
            ProgressBarValue = 1;
            ProgressionChanged();
        }

        private void ProgressionChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProgressBarValue)));
    }
}
