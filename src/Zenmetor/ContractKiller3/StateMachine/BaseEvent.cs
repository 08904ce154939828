/*
 * Lazily creates one shared instance per event type T on first access, then reuses it.
 */
namespace Zenmetor.ContractKiller3.StateMachine
{
	public class BaseEvent<T> where T : class, new()
	{
		private static T _instance;
		
		public static T Instance
		{
			get
			{
				var instance = _instance;
				if (instance == null)
				{
					instance = new T();
					_instance = instance;
				}

				return instance;
			}
		}
	}
}
