/*
 * Rate-limits an action by real time since startup; DoEvery fires and restarts the interval once
 * the given seconds have passed.
 */
namespace Zenmetor.ContractKiller3
{
    public class DoRarely
    {
        /// <summary>
        /// Starting at float.MinValue makes the first DoEvery call return true.
        /// </summary>
        private float _lastDoTime = float.MinValue;

        public bool DoEvery(float seconds)
        {
            if (Env.realTime.SinceStartup - _lastDoTime >= seconds)
            {
                Reset();
                return true;
            }
            return false;
        }

        public void Reset()
        {
            _lastDoTime = Env.realTime.SinceStartup;
        }
    }
}
