/*
 * Stealth objective. It fails once any unit enters its war state while the result is still
 * incomplete, and it succeeds when the player moves to a Finish node. Either way it first replaces
 * the final sequence with the stealth fail or win sequence. After each node change it also kills
 * units in that node's room whose current node has a lower Frontline than the player's new node.
 * Subscriptions are made in Awake and all removed in OnDestroy.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveStealthSneak : Objective,
        Message.ISubscriber,
        MessagePlayerMoveToNode.ISubscriber,
        MessagePlayerNodeChangeFinished.ISubscriber,
        MessageUnitWarStateActivated.ISubscriber
    {
        /// <summary>
        /// Weapon with no transform, no impact force and no corpse, passed to Die as the damage
        /// source.
        /// </summary>
        public class ClearUnitsWeapon : IWeapon
        {
            public Transform transform { get { return null; } }
            public object owner { get; set; }
            public float impactForceFactor { get { return 0.0f; } }
            public bool isCorpseGenerated { get { return false; } }
        }

        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnUnitWarStateActivated()
        {
            // Only an incomplete objective can fail here, so a war state after the result is set
            // changes nothing.
            if (Result == ObjectiveResult.Incomplete)
            {
                ResetFinalSequence();
                AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.StealthFail));

                SetObjectiveResult(ObjectiveResult.PlayerDied);
            }
        }

        public void OnPlayerMoveToNode(PlayerNode node)
        {
            if (node.Type == PlayerNode.NodeType.Finish)
            {
                ResetFinalSequence();
                AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.StealthWin));

                SetObjectiveResult(ObjectiveResult.LastNodeReached);
            }
        }

        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            // Each unit is cast to IActorPlaceable; a unit that does not implement it throws
            // InvalidCastException.
            node.ParentRoom.GetComponent<Room>().UnitController.Units.ForEach((un) =>
            {
                if (((IActorPlaceable)un).placingBehaviour.CurrentNode.Frontline < node.Frontline)
                {
                    un.destructible.Die(new ClearUnitsWeapon(), new DamageDescription(0f, 0f, 0f, 0f, false, false), null);
                }
            });
        }

        protected override bool IsStealthSceneAvailable()
        {
            return true;
        }
    }
}
