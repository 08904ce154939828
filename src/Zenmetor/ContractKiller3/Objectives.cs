using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Kill every enemy: won by the kill that leaves the mission's last room without enemies.
	/// </summary>
	public class ObjectiveKillAll : Objective
	{
		protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
		{
			Room room = unit.roomBehaviour.CurrentRoom;
			if (room == null || Level.Instance.GetNextRoom(room) != null)
				return false;

			return room.UnitController.Units.FindAll(u => u != unit && !(u is SupportDrone.SupportDrone)
				&& !u.destructible.isDestructed).Count == 0;
		}

		protected override void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
		{
			base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			SetObjectiveResult(ObjectiveResult.AllEnemiesKilled);
		}
	}

	/// <summary>
	/// Kill the boss: won when the boss dies.
	/// </summary>
	public class ObjectiveKillBoss : Objective
	{
		protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
		{
			return unit.IsBoss;
		}

		protected override void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
		{
			base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			SetObjectiveResult(ObjectiveResult.BossKilled);
		}
	}

	/// <summary>
	/// Kill the boss and no one else: killing any other human fails the mission.
	/// </summary>
	public class ObjectiveKillBossOnly : ObjectiveKillBoss
	{
		protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
		{
			base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			if (unit.IsHuman)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.FailByDeath));
				SetObjectiveResult(ObjectiveResult.WrongTargetKilled);
			}
		}
	}

	/// <summary>
	/// Kill the boss with a shot to the head: any other way to kill the boss fails the mission.
	/// </summary>
	public class ObjectiveKillBossWithHeadshot : ObjectiveKillBoss
	{
		protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
		{
			return unit.IsBoss && IsHeadshot(unit, weapon, hitable);
		}

		protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
		{
			base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			if (unit.IsBoss)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.FailByDeath));
				SetObjectiveResult(ObjectiveResult.WrongWayKilled);
			}
		}

		static bool IsHeadshot(Unit unit, IWeapon weapon, Hitable hitable)
		{
			var aiDestructible = unit.destructible as AIDestructible;
			return weapon is PlayerWeapon && hitable != null && aiDestructible != null && aiDestructible.HeadHitable == hitable;
		}
	}

	/// <summary>
	/// Plant the bombs (as many as the mission's parameter) at the bomb marks: the player reaches a
	/// bomb node, taps its mark, and the bomb is planted. Won when the last one is planted.
	/// </summary>
	public class ObjectivePlantBomb : Objective,
		MessageBombPlantingStarted.ISubscriber,
		MessagePlayerNodeChangeFinished.ISubscriber
	{
		int _bombsToPlant = 1;
		int _bombsPlanted;
		Bomb _activeBomb;

		public override void Init(MissionRef missionRef)
		{
			base.Init(missionRef);
			int count;
			if (int.TryParse(missionRef.objective_parameter, out count) && count > 0)
				_bombsToPlant = count;
		}

		protected override void Awake()
		{
			base.Awake();
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		public override void ChooseObjectiveNodes()
		{
			RemoveAllOtherObjectiveNodes(PlayerNode.ObjectiveType.Bomb, PlayerNode.ObjectiveType.Bomb);
		}

		/// <summary>
		/// The bomb mark of the node the player came to can be tapped; the others can't.
		/// </summary>
		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			if (_activeBomb != null)
			{
				_activeBomb.CanBeActivated = false;
				_activeBomb.gameObject.SetActive(false);
				_activeBomb = null;
			}

			if (node.Type != PlayerNode.NodeType.Objective || node.NodeObjectiveType != PlayerNode.ObjectiveType.Bomb)
				return;

			Bomb bomb = node.GetComponentInChildren<Bomb>(true);
			if (bomb != null && !bomb.Activated)
			{
				_activeBomb = bomb;
				bomb.CanBeActivated = true;
				bomb.gameObject.SetActive(true);
			}
		}

		public void OnBombPlantingStarted()
		{
			if (_activeBomb == null || _activeBomb.Activated || Result != ObjectiveResult.None)
				return;

			_activeBomb.Activated = true;
			_activeBomb.CanBeActivated = false;
			++_bombsPlanted;
			GameMessenger.Get<MessageBombPlanted>().Send();

			if (_bombsPlanted >= _bombsToPlant)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.BombWin));
				SetObjectiveResult(ObjectiveResult.AllBombsPlanted);
			}
		}

		/// <summary>
		/// Running out of time with a bomb planted blows it up.
		/// </summary>
		protected override void CheckMissionTime(int time)
		{
			if (time < 0 && _bombsPlanted > 0)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.BombFail));
				SetObjectiveResult(ObjectiveResult.BombExploded);
				return;
			}
			base.CheckMissionTime(time);
		}

		protected override bool IsBombSceneAvailable()
		{
			return true;
		}
	}

	/// <summary>
	/// Destroy objects worth at least the mission's price (its parameter, "$" first when the price
	/// is shown as money); won when the destroyed objects are worth enough.
	/// </summary>
	public class ObjectiveDestroyObject : Objective, MessageTargetExplosionOccured.ISubscriber
	{
		long _priceToDestroy;
		long _destroyedPrice;

		/// <summary>
		/// The price with its thousands apart: "$25000" gives "25,000". A parameter that is not a
		/// number is shown as it is.
		/// </summary>
		public static string GetSeparatedPrice(string objectiveParameter)
		{
			long price;
			if (!TryParsePrice(objectiveParameter, out price))
				return objectiveParameter ?? string.Empty;
			return price.ToString("N0", CultureInfo.InvariantCulture);
		}

		public override void Init(MissionRef missionRef)
		{
			base.Init(missionRef);
			TryParsePrice(missionRef.objective_parameter, out _priceToDestroy);
		}

		protected override void Awake()
		{
			base.Awake();
			GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
		}

		public void OnTargetExplosionOccured(ExplosiveActor actor)
		{
			if (Result != ObjectiveResult.None || actor == null)
				return;

			_destroyedPrice += actor.Price;
			if (_priceToDestroy > 0 && _destroyedPrice >= _priceToDestroy)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.PVEWin));
				SetObjectiveResult(ObjectiveResult.ObjectsDestroyedWithTotalPrice);
			}
		}

		static bool TryParsePrice(string parameter, out long price)
		{
			price = 0;
			if (string.IsNullOrEmpty(parameter))
				return false;
			if (parameter[0] == '$')
				parameter = parameter.Substring(1);
			return long.TryParse(parameter, NumberStyles.Integer, CultureInfo.InvariantCulture, out price);
		}
	}
}
