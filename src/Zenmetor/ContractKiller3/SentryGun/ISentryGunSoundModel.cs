namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// The sounds of a sentry gun, driven by its states: waking up, turning toward a target, and the
	/// barrel spinning up, spinning steadily while firing, and down again.
	/// </summary>
	public interface ISentryGunSoundModel
	{
		void Activate();

		void StartTurning();

		void EndTurning();

		void SpinUp();

		void StartSteadySpin();

		void StopSteadySpin();

		void SpinDown();
	}
}
