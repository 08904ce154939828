/*
 * Runs the support drone tutorial as a fixed sequence of nine steps. Start begins the first step,
 * and each Update call drives the current step. Once a step reports Completed, it is finished and
 * cleaned up, and the next one starts. After the last step, Completed becomes true and Update does
 * nothing more. Destroy cleans up any running step and drops the list and the HUD provider.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class SupportDroneTutorialSteps
    {
        private ITutorialHUDProvider _hudProvider;

        private TutorialStep _currentStep;
        private List<TutorialStep> _steps = new List<TutorialStep>
        {
            new SupportDroneTutorialStep_LandingScreen(),
            new SupportDroneTutorialStep_WaitForSupportDronesScreen(),
            new SupportDroneTutorialStep_WaitForInfo(),
            new SupportDroneTutorialStep_WaitForStoreScreen(),
            new SupportDroneTutorialStep_WaitForDroneWeaponScreen(),
            new SupportDroneTutorialStep_WaitForFuseItemsScreen(),
            new SupportDroneTutorialStep_WaitForFuse(),
            new SupportDroneTutorialStep_WaitForFuseToComplete(),
            new SupportDroneTutorialStep_Final(),
        };

        public bool Completed { get; private set; }

        public SupportDroneTutorialSteps(ITutorialHUDProvider hudProvider)
        {
            _hudProvider = hudProvider;
        }

        public void Start()
        {
            StartStep(_steps[0]);
        }

        public void Update()
        {
            UpdateStep();
        }

        public void Destroy()
        {
            if (_currentStep != null)
            {
                _currentStep.Cleanup();
                _currentStep = null;
            }

            _steps.Clear();
            _steps = null;

            _hudProvider = null;
        }

        private void StartStep(TutorialStep tutorialStep)
        {
            _currentStep = tutorialStep;
            // Every step gets the HUD provider before Prepare and Start run.
            _currentStep.SetHUDProvider(_hudProvider);
            _currentStep.Prepare();
            _currentStep.Start();
        }

        private void UpdateStep()
        {
            if (_currentStep == null)
                return;

            _currentStep.Update();

            if (_currentStep.Completed())
            {
                // Finish runs before Cleanup, and the next step starts within the same call.
                _currentStep.Finish();
                _currentStep.Cleanup();
                AdvanceToNextStep();
            }
        }

        private void AdvanceToNextStep()
        {
            _currentStep = NextOf(_steps, _currentStep);

            if (_currentStep != null)
                StartStep(_currentStep);
            else
                Completed = true;
        }

        private static T NextOf<T>(IList<T> list, T item)
        {
            T result = default(T);

            int index = list.IndexOf(item);
            // Returns null (the default) for the last item or for one not in the list: with nine
            // steps, index 8 fails 8 < 8, which ends the tutorial.
            if (index >= 0 && index < list.Count - 1)
                result = list[index + 1];

            return result;
        }
    }
}
