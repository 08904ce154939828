/*
 * Gives the player a destruction behaviour whose Destructed override has an empty body, so this
 * override does nothing.
 */
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3;
using Zenmetor.Actor;
using Zenmetor.Shapes;

namespace Zenmetor.ContractKiller3
{
public class PlayerDestructionBehaviour : DestructionBehaviour
{
	protected override void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
	{
	}
}

}
