/*
 * Static access point to the one SoundManagerImplementation: Instance is null until Init and after
 * Shutdown. Each Init overload fills in the default config asset path or a new ResourceLoader. It
 * builds the configuration from them and stores a new implementation in place of any earlier one.
 */
using UnityEngine;

using Zenmetor.SoundManager.Internals;

namespace Zenmetor.SoundManager
{
    public static class SoundManager
    {
        private static SoundManagerImplementation _instance;

        public static ISoundManager Instance
        {
            get
            {
                return _instance;
            }
        }

		public static void Init() {
			Init ("Assets/Resources/Conf/SoundManager/Config.asset", new ResourceLoader());
		}

        public static void Init(string configPath) {
			Init (configPath, new ResourceLoader());
        }

		public static void Init(IResourceLoader resourceLoader) {
			Init ("Assets/Resources/Conf/SoundManager/Config.asset", resourceLoader);
		}

		public static void Init(string configPath, IResourceLoader resourceLoader) {
			ISoundManagerConfiguration config = new SoundManagerConfiguration(configPath, resourceLoader);
			_instance = new SoundManagerImplementation(config, resourceLoader);
		}

        public static void Shutdown()
        {
			_instance.Shutdown();
            _instance = null;
        }
    }
}
