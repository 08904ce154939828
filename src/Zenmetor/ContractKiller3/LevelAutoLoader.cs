/*
 * Loads, on Awake, the scene whose name is the text of the chosen enum member, unless None is
 * chosen.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LevelAutoLoader : MonoBehaviour
    {
        public enum Levels
        {
            None,
            Boot
        }

        public Levels level;

        private void Awake()
        {
            if (level != Levels.None)
            {
                // ToString gives the member name, so Boot loads the scene "Boot".
                Application.LoadLevel(level.ToString());
            }
        }
    }
}
