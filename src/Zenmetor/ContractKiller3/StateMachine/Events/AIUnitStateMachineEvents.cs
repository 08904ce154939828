/*
 * Event types exchanged by the unit state machines; transitions match on the type of the object
 * passed to TriggerEvent. Most derive from BaseEvent<T>, and WarStateJG raises
 * UndefinedSituationEncountered through BaseEvent<T>.Instance. TookDamage, ReadyForWarAction,
 * FirePointWithCoverReached, FirePointOpenSpaceReached and JustBorn are plain classes, and some of
 * them carry data.
 */
namespace Zenmetor.ContractKiller3.StateMachine.Events
{
	//Peace states events
    internal class TookDamage
    {
        public float hpPortionLeft;
    }

    internal class SpottedEnemy : BaseEvent<SpottedEnemy>
    {
    }

    internal class HeardLoudSound : BaseEvent<HeardLoudSound>
    {}

    internal class SpottedCorpse : BaseEvent<SpottedCorpse>
    {
    }

    internal class AlertedByOthers : BaseEvent<AlertedByOthers>
    {
    }

    internal class AlertProcessed : BaseEvent<AlertProcessed>
    {
    }

    internal class PeaceNodeProcessed : BaseEvent<PeaceNodeProcessed>
    {
    }

    internal class PeaceNodeArrival : BaseEvent<PeaceNodeArrival>
    {
    }

    internal class ReadyToSelectAlertVariant : BaseEvent<ReadyToSelectAlertVariant>
    {
	}

    internal class UndefinedSituationEncountered : BaseEvent<UndefinedSituationEncountered>
    {

    }

    internal class HateUndefinedSituation : BaseEvent<HateUndefinedSituation>
    { 
    }

    internal class FinalSequenceStared : BaseEvent<FinalSequenceStared>
    {
    }


    internal class DamageReceived : BaseEvent<DamageReceived>
    {
    }


    // War states events
    internal class ReadyForWarAction
    {
        public float inactivityTime;
    }

    internal class ShootingSequenceFinished : BaseEvent<ShootingSequenceFinished>
    {
    }

    internal class WarStateIntroFinished : BaseEvent<WarStateIntroFinished>
    {
    }

    internal class FirePointWithCoverReached
    {
        /// <summary>
        /// The cover pose is fixed at construction, since the property's setter is private and only
        /// this constructor sets it.
        /// </summary>
        public FirePointWithCoverReached(AI.Humanoid.CoveredPoses poseTaken)
        {
            coverPoseTaken = poseTaken;
        }

        public AI.Humanoid.CoveredPoses coverPoseTaken{get; private set;}
    }

    internal class FirePointOpenSpaceReached
    {
    }
    internal class JustBorn
    {
        /// <summary>
        /// Read by the peace-to-war transition in AIUnitStateMachine; while it stays false, that
        /// selector returns null.
        /// </summary>
        public bool warStateRequested = false;
    }
    internal class SniperReadyToShoot: BaseEvent<SniperReadyToShoot>
    {
    }
}
