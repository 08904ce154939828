/*
 * Stores the tutorial step as the enum member's name, so saved data depends on names, not numbers:
 * renaming a Step member breaks stored saves, while reordering members does not.
 */
using System;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class TutorialData
    {
        public string CurrentStep;

        public void SetCurrentStep( Step step )
        {
            CurrentStep = step.ToString();
        }

        public Step GetCurrentStep()
        {
            // Enum.Parse throws when CurrentStep is null or is not a member name.
            return ( Step )Enum.Parse( typeof( Step ), CurrentStep );
        }

        public bool InProgress()
        {
            // Every step except Completed counts as in progress, including Complete and Invalid.
            return !(GetCurrentStep() == Step.Completed);
        }
        
        public bool PVPIsFree()
        {
            return ( GetCurrentStep() == Step.PVP );
        }
        

        public enum Step
        {
            /// <summary>
            /// Invalid is the default value of the enum.
            /// </summary>
            Invalid = 0,
            Interim,
            Start,
            Mission_001,
            After_Mission_001,
            After_Mission_001_WithAssault,
            Mission_002,
            After_Mission_002,
            Mission_003,
            After_Mission_003,
            After_Mission_003_WithUpgrade,
            Mission_004,
            Wait_For_Mission_005,
            Mission_005,
            Until_After_Mission_006,
            After_Mission_006,
            Mission_1001,
            WaitForSomeMissions,
            Cheat_BeforePVP,
            PVP,
            Base,
            BaseWithUpgrade,
            Collect,
            Cheat_All,
            Complete,
            Completed,
        }
    }
}
