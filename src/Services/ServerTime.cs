using System;

namespace Services
{
    public class ServerTime : Service
    {
        // NOTE: maybe we can replace this timestamp to CNetworking.ServerTime
        //       or sync it with CNetworking.ServerTime;
        private DateTime _utcNow;

        public ServerTime() 
        {}

        public DateTime UtcNow
        {
            get
            {
                // The offline proxy has no server clock, so device UTC is used.
                if(Env.flags.Has(EnvFlags.UsesOfflineProxy))
                {
                    return DateTime.UtcNow;
                }
                else
                {
                    // Only valid after UpdateServerTime. Update advances it by frame time, so it
                    // drifts from wall time if frames stall or the app is paused.
                    return _utcNow;
                }
            }
        }

        private DateTime _lastResponsedUTCNow = DateTime.UtcNow;
        private DateTime _lastResponsedLocalTime = DateTime.Now;
        /// <summary>
        /// Last server time plus local time elapsed since then. Changes to the device clock shift
        /// it.
        /// </summary>
        public DateTime ApproximatelyUtcNow
        {
            get
            {
                if(Env.flags.Has(EnvFlags.UsesOfflineProxy))
                {
                    return DateTime.UtcNow;
                }
                else
                {
                    return _lastResponsedUTCNow + (DateTime.Now - _lastResponsedLocalTime);
                }
            }
        }

        /// <summary>
        /// WARNING: DO NOT USE THIS FOR GAMEPLAY CALCULATIONS (IE. RULES CLASSES). IT'S UNRELIABLE. 
        /// WE ARE RETURNING LOCAL TIME WHEN YOU CALL THIS SINCE WE DON'T HAVE A SERVER TIME, BUT AS
        /// SOON AS WE DO IT WILL GIVE POSSIBLY UNEXPECTED RESULTS. YOU HAVE BEEN WARNED!!!
        /// </summary>
        public DateTime UnreliableNow
        {
            get
            {
                if(Env.flags.Has(EnvFlags.UsesOfflineProxy) || !HasValidServerTime)
                {
                    return DateTime.Now;
                }
                else
                {
                    // The same estimate as ApproximatelyUtcNow, converted to device local time.
                    return (_lastResponsedUTCNow + (DateTime.Now - _lastResponsedLocalTime)).ToLocalTime();
                }
            }
        }

        public bool HasValidServerTime
        {
            get
            {
                return Env.flags.Has(EnvFlags.HasValidServerTime);
            }
        }

        /// <summary>
        /// Resets both clocks to the server value and marks server time as valid.
        /// </summary>
        public void UpdateServerTime(DateTime serverTime)
        {
            _utcNow = serverTime;
            _lastResponsedUTCNow = serverTime;
            _lastResponsedLocalTime = DateTime.Now;
            Env.flags.Set(EnvFlags.HasValidServerTime);
        }

        public override void Update()
        {
            base.Update();
            // Frame delta rounded to whole milliseconds. Example: 0.0166 s becomes 17 ms, so
            // rounding error builds up over many frames.
            int delta = UnityEngine.Mathf.RoundToInt(Env.realTime.Delta * 1000f);
            _utcNow = _utcNow.Add(new TimeSpan(0, 0, 0, 0, delta));
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.A))
            {
               Env.play.rules.GetChallengeDuelVictoryPointsCount(true);
            }
        }

    }
}
