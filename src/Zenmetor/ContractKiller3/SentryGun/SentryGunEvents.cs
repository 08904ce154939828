/*
 * Empty marker classes, one per event of the sentry turret's state machine, which matches them by
 * exact type; SentryGunUnit triggers each through its shared BaseEvent Instance.
 */
using Zenmetor.ContractKiller3.StateMachine;

/// <summary>
/// The events of a sentry turret's state machine.
/// </summary>
public class SentryGunEvents
{
	public class Alerted : BaseEvent<SentryGunEvents.Alerted>
	{
	}

	public class TargetingComplete : BaseEvent<SentryGunEvents.TargetingComplete>
	{
	}

	/// <summary>
	/// SentryGunUnit triggers this when the player starts moving to another node.
	/// </summary>
	public class LostTarget : BaseEvent<SentryGunEvents.LostTarget>
	{
	}

	public class NeedsRetargeting : BaseEvent<SentryGunEvents.NeedsRetargeting>
	{
	}

	public class FinalSequenceState : BaseEvent<SentryGunEvents.FinalSequenceState>
	{
	}

	public class Killed : BaseEvent<SentryGunEvents.Killed>
	{
	}
}
