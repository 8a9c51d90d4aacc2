/*
 * Progress contract: Setup takes the expected step count, then steps or completion are reported.
 */
namespace ValviVio.Mobile.Services.Services
{
    public interface IProgressionWatcher
    {
        void Setup(int expectedStepsCount);

        void OneStepCompleted();

        void StepsCompleted(int nbSteps);

        void MarkAsCompleted();
    }
}
