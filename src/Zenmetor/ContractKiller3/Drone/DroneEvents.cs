using Zenmetor.ContractKiller3.StateMachine;

/// <summary>
/// The events of an enemy drone's state machine.
/// </summary>
public class DroneEvents
{
	public class Alerted : BaseEvent<DroneEvents.Alerted>
	{
	}

	public class FinalSequenceState : BaseEvent<DroneEvents.FinalSequenceState>
	{
	}

	public class Killed : BaseEvent<DroneEvents.Killed>
	{
	}
}
