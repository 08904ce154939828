using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class StaticData : Service
    {
        //NOTE: 
        // I don't know where is a best place, to hold static (not saved\loaded) data.
        // This is a temporary (until a better solution will be found) decision: it's just to make code cleaner,
        // by removing game-related data from low-level classes (like View*, Labels, Panels, etc.) to dedicated service.
        // Note: you should be ABSOLUTELY sure, that fields are accessible by owners.

        public bool LastMissionCompleted;
        public bool LastMissionIsEndless;

        public bool MapChangesShowed;
        public bool RateMeShowed;
        public bool NewAttackBattleLogShowed;
        public bool FirstMailsAfterLaunch;

        public Type StartScreenType;
        public Action<BaseScreen> StartScreenOnInit;

        public string OpponentName;

        public int MaxPlayersInLeaderboard;

        public StaticData()
        {
        }

        /// <summary>
        /// Resets the per-session flags. LastMissionIsEndless and StartScreenOnInit are not reset
        /// here.
        /// </summary>
        private void Init()
        {
            LastMissionCompleted = false;
            MapChangesShowed = false;
            StartScreenType = null;
            RateMeShowed = false;
            OpponentName = null;
            NewAttackBattleLogShowed = false;
            FirstMailsAfterLaunch = true;

            // Read from reference data, so reference must be loaded before StartUp or Restart.
            MaxPlayersInLeaderboard = Env.play.reference.GetInt("max_leaderboards_entries");
        }

        public override void StartUp()
        {
            base.StartUp();
            Init();
        }

        public void Restart()
        {
            Init();
        }
    }
}
