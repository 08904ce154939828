/*
 * Logger singleton for support drone code; its constructor sets the logger name.
 */
using Zenmetor;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneLogger : LoggerSingleton<SupportDroneLogger>
	{
		public SupportDroneLogger()
		{
			LoggerSingleton<SupportDroneLogger>.SetLoggerName("AppLogger.SupportDroneLogger");
		}
	}
}
