/*
 * Base mission objective that settles the mission's single outcome and queues the final cutscene
 * sequences shown after it. Once gameplay has loaded it caches sequences for the equipped skin.
 * Later, player death, an expired timer, the Exit input or an objective kill each reset the
 * ObjectiveController queue and add the matching sequences, and SetObjectiveResult broadcasts the
 * result. Non-player deaths wait one frame and then go through IsObjectiveKill, which, like
 * OnUpdate, Init, node choice and scene availability, is a hook for subclasses; the first result
 * set is final and stops OnUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.Messages;
using Zenmetor.ContractKiller3.SupportDrone;

namespace Zenmetor.ContractKiller3
{
	public class Objective : MonoBehaviour,
		GameplayLoadedMessage.ISubscriber,
		Message.ISubscriber,
		MessageInput.ISubscriber,
		MessageMissionTimeRemaining.ISubscriber,
		MessagePlayer.ISubscriber,
		MessageUnitBorn.ISubscriber,
		MessageUnitReadyToDie.ISubscriber
	{
		/// <summary>
		/// None until the first SetObjectiveResult call; later calls leave it unchanged.
		/// </summary>
		public ObjectiveResult Result { get; private set; }

		public virtual bool LoopedClosetMode
		{
			get { return false; }
		}

		public virtual bool CanChangeFrontline
		{
			get { return true; }
		}

		/// <summary>
		/// Filled once by CacheFinalSequences and searched by GetFinalSequence by sequenceType; a
		/// type that was not cached, such as BulletCamera in endless missions, yields null.
		/// </summary>
		protected List<FinalSequence> _sequences = new List<FinalSequence>();

		#region Unity methods

		protected virtual void Awake()
		{
			SubscribeToEvents();

			Result = ObjectiveResult.None;
		}

		protected virtual void OnDestroy()
		{
			UnsubscribeFromEvents();
		}

		void Update()
		{
			// Per-frame objective logic in subclasses runs only until a result exists.
			if (Result == ObjectiveResult.None)
			{
				OnUpdate();
			}
		}

		#endregion

		#region Messaging

		void SubscribeToEvents()
		{
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
			GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
			GameMessenger.Get<MessagePlayer>().Subscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
		}

		void UnsubscribeFromEvents()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnGameplayLoaded()
		{
			// Lookups through GetFinalSequence return null until this message has arrived.
			CacheFinalSequences();
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Only the press of Exit forfeits; the release is ignored.
			if (inputType == MessageInput.Type.Exit && pressed)
			{
				SetObjectiveResult(ObjectiveResult.Forfeit);
			}
		}

		public void OnMissionTimeRemaining(int time)
		{
			CheckMissionTime(time);
		}

		public void OnPlayer(MessagePlayer.Type messageType)
		{
			switch (messageType)
			{
				case MessagePlayer.Type.Died:
					{
						// Dropping the queued win sequences first leaves FailByDeath as the only
						// ending in the queue.
						ResetFinalSequence();
						AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.FailByDeath));
						SetObjectiveResult(ObjectiveResult.PlayerDied);
					}
					break;
			}
		}

		public void OnUnitReadyToDie(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.DamageDescription damage, Zenmetor.Destructible.Hitable hitable)
		{
			// The closure carries the damage description, which the deferred path has no separate
			// parameter for; whichever handler calls it destroys the unit.
			System.Action onDeath = () => unit.Destruct(weapon, damage, hitable);
			
			// Player and support drone deaths are applied at once and never count as objective
			// kills.
			if (unit is PlayerUnit)
			{
				onDeath();
			}
			else if (unit is Zenmetor.ContractKiller3.SupportDrone.SupportDrone)
			{
				onDeath();
			}
			else
			{
				StartCoroutine(UnitReadyToDieCoroutine(unit, weapon, hitable, onDeath));
			}
		}

		IEnumerator UnitReadyToDieCoroutine(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable, System.Action onDeath)
		{
			// wait to allow the animation to rollback
			yield return new WaitForEndOfFrame();

			// Both handlers receive onDeath and must call it, either immediately or through a
			// sequence such as the bullet camera.
			if (IsObjectiveKill(unit, weapon, hitable))
			{
				OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			}
			else
			{
				OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			}
		}

		public virtual void OnUnitBorn(Unit unit, bool isWarState)
		{
		}
		#endregion

		protected virtual void CheckMissionTime(int time)
		{
			// Only strictly negative time fails: a message with 0 left does not, and the next one
			// with -1 does.
			if (time < 0)
			{
				ResetFinalSequence();
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.FailByTime));
				SetObjectiveResult(ObjectiveResult.TimerExpired);
			}
		}

		public virtual void Init(MissionRef missionRef)
		{
		}

		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// Default implementation chooses quick travel node on the first room
		/// </summary>
		public virtual void ChooseObjectiveNodes()
		{
			// No node equals null, so every objective node in the protagonist's current room is
			// removed.
			RemoveAllOtherObjectiveNodes((PlayerNode)null);
		}

		bool HaveSpecialPVPOpponentCutscene()
		{
			// True only in PVP, challenge or clan war duel missions that have an opponent skin id
			// whose skin lists a cutscene with the PVPPreWin tag.
			if ((PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel) && string.IsNullOrEmpty(PrototypeGame.Mission.OpponentSkinId) == false)
			{
				PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>(PrototypeGame.Mission.OpponentSkinId);

				string cutsceneTag = CutsceneConsts.GetObjectiveCutsceneRefId(ObjectiveFinalSequenceType.PVPPreWin);

				if (skin.cutscenesMap.Find(c => { return c.type_tag == cutsceneTag; } ) == null)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		protected virtual void OnObjectiveUnitReadyToDie(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable, System.Action onDeath)
		{
			// The queue is built in order: first the kill itself (bullet camera or instant death),
			// then an optional PVP pre-win scene, then one win scene.
			ResetFinalSequence();
			
			bool onePVPsceneToPlayForPlayer = HaveSpecialPVPOpponentCutscene();
			// A PVP pre-win scene suppresses the bullet camera. For a sniper kill on a human in a
			// normal mission whose room has an Intel node, the queue becomes BulletCamera then
			// Intel, and the unit dies when the bullet camera calls onDeath.
			if (onePVPsceneToPlayForPlayer == false && IsBulletCamAvailable() && CanStartBulletCamera(unit, weapon))
			{
				BulletCamera seq = (BulletCamera)GetFinalSequence(ObjectiveFinalSequenceType.BulletCamera);
				seq.Init(hitable, onDeath);

				AddFinalSequence(seq);
			}
			else
			{
				onDeath();
			}
			
			if (onePVPsceneToPlayForPlayer)
			{
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.PVPPreWin));
			}

			if (CanStartIntelCutscene())
			{
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.Intel));
			}
			else if (PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel) // ugly one :(
			{
				// A PVPWin sequence is used only when a PVPSafeController exists in the scene or
				// its global cutscene reports itself playable; a null sequence or one of any other
				// class falls back to PVEWin.
				bool addedAnimation = false;
				// special animation for PVP  (duels)
				FinalSequence seq = GetFinalSequence( ObjectiveFinalSequenceType.PVPWin);
				if (seq is PVPWinSequence)
				{
					PVPSafeController safeController = (PVPSafeController)Object.FindObjectOfType(typeof(PVPSafeController));

					if (safeController != null)
					{
						(seq as PVPWinSequence).Init(safeController);
						AddFinalSequence(seq);
						addedAnimation = true;
					}
				}
				else if ( seq is GlobalCutsceneSequence) // if final killing from sniper or machine gun this will be GlobalCutsceneSequence
				{
					if ((seq as GlobalCutsceneSequence).IsSceneAvailaibleForPlaying())
					{
						AddFinalSequence(seq);
						addedAnimation = true;
					}
				}

				
				if (addedAnimation == false)
				{
					AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.PVEWin));
				}
			}
			else
			{
				AddFinalSequence(GetFinalSequence(ObjectiveFinalSequenceType.PVEWin));
			}
		}

		protected virtual void OnNonObjectiveUnitReadyToDie(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable, System.Action onDeath)
		{
			onDeath();
		}

		protected bool CanStartIntelCutscene()
		{
			if (PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel)
			{
				return false;
			}
			switch (PrototypeGame.Mission.Ref.mission_type)
			{
				case MissionType.Normal:
					break;
				default:
					return false;
			}

			// Inactive children are included, so a disabled Intel objective node still enables the
			// cutscene.
			List<PlayerNode> objectives = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
			return objectives.Find(n => n.Type == PlayerNode.NodeType.Objective && n.NodeObjectiveType == PlayerNode.ObjectiveType.Intel) != null;
		}

		protected virtual bool CanStartBulletCamera(Unit unit, Zenmetor.Destructible.IWeapon weapon)
		{
			PlayerWeapon playerWeapon = weapon as PlayerWeapon;

			// Only player sniper weapons qualify; any weapon that is not a PlayerWeapon returns
			// false.
			if (playerWeapon == null || playerWeapon.type != WeaponType.Sniper)
			{
				return false;
			}

			return unit.IsHuman;
		}

		protected virtual bool IsObjectiveKill(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable)
		{
			return false;
		}

		protected void SetObjectiveResult(ObjectiveResult result)
		{
			// The first result wins, so a forfeit after a timer expiry, for example, is neither
			// stored nor broadcast.
			if (Result != ObjectiveResult.None)
			{
				return;
			}

			Debug.Log("ObjectiveResult = " + result);

			Result = result;

			// MissionTimer stops counting on this message.
			GameMessenger.Get<MessageObjectiveResult>().Send(result);
		}

		#region Utility methods

		protected void ResetFinalSequence()
		{
			GameplayController.ObjectiveController.ResetFinalSequence();
		}

		protected void AddFinalSequence(FinalSequence sequence)
		{
			GameplayController.ObjectiveController.AddFinalSequence(sequence);
		}

		protected void RemoveAllLinksOnPlayerNode(UnitNode unlinkNode)
		{
			List<UnitNode> playerNodes = GetRoomNodes().GetAll(new NodeTypeSpecification<PlayerNode>());

			foreach (PlayerNode playerNode in playerNodes)
			{
				// Only the last matching link per player node is recorded, and it is removed after
				// the loop over Links has finished.
				UnitNodeLink linkToDelete = null;

				foreach (UnitNodeLink link in playerNode.Links)
				{
					if (link.LinkedNode == unlinkNode)
					{
						linkToDelete = link;
					}
				}

				if (linkToDelete != null)
				{
					playerNode.Links.Remove(linkToDelete);
				}
			}
		}

		protected void RemoveFinishNode()
		{
			UnitNode node = GetRoomNodes().Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
			RemoveNode(node);
		}

		protected void RemoveAllOtherObjectiveNodes(PlayerNode playerNode)
		{
			List<PlayerNode> objectiveNodes = GetAllObjectiveNodes();
			foreach (PlayerNode node in objectiveNodes)
			{
				if (node != playerNode)
				{
					RemoveNode(node);
				}
			}
		}

		protected void RemoveAllOtherObjectiveNodes(PlayerNode.ObjectiveType type1, PlayerNode.ObjectiveType type2)
		{
			List<PlayerNode> objectiveNodes = GetAllObjectiveNodes();
			foreach (PlayerNode node in objectiveNodes)
			{
				// Keeps nodes of either given type and removes every other objective node.
				if (node.NodeObjectiveType != type1 && node.NodeObjectiveType != type2)
				{
					RemoveNode(node);
				}
			}
		}

		void RemoveNode(UnitNode node)
		{
			// Links are removed first, so no player node keeps pointing at the node destroyed
			// below.
			RemoveAllLinksOnPlayerNode(node);
			node.ParentRoom.GetComponent<Room>().Nodes.GetAllNodes().Remove(node);
			Destroy(node);
		}

		protected PlayerNode GetObjectiveNode(PlayerNode.ObjectiveType type)
		{
			return GetRoomNodes().Get(new NodePlayerTypeObjectiveSpecification(type)) as PlayerNode;
		}

		protected List<PlayerNode> GetAllObjectiveNodes(PlayerNode.ObjectiveType type)
		{
			return GetRoomNodes().GetAll(new NodePlayerTypeObjectiveSpecification(type)).ConvertAll(node => node as PlayerNode);
		}

		List<PlayerNode> GetAllObjectiveNodes()
		{
			return GetRoomNodes().GetAll(new NodePlayerTypeSpecification(PlayerNode.NodeType.Objective)).ConvertAll(node => node as PlayerNode);
		}

		RoomNodes GetRoomNodes()
		{
			// Nodes come from the room the protagonist is currently in, so these helpers act on
			// that room only.
			return GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.Nodes;
		}

		protected PlayerUnit Protagonist
		{
			get
			{
				return GameplayController.PlayerController.Protagonist;
			}
		}


		bool IsIntelScenePossible()
		{
			return CanStartIntelCutscene();
		}

		/// <summary>
		/// Endless missions get no bullet camera: it is neither cached nor started.
		/// </summary>
		bool IsBulletCamAvailable()
		{
			return PrototypeGame.Mission.IsEndless == false;
		}

		bool IsPVPWinSceneAvailable()
		{
			return PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel;
		}

		/// <summary>
		/// A subclass returning true here makes CacheFinalSequences load both the win and the fail
		/// variant.
		/// </summary>
		protected virtual bool IsBombSceneAvailable()
		{
			return false;
		}

		protected virtual bool IsStealthSceneAvailable()
		{
			return false;
		}

		void CacheFinalSequences()
		{
			// Sequences use the equipped body skin, except PVPPreWin, which uses the opponent's
			// skin.
			PlayerBodySkinRef skinRef = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());

			if (IsBulletCamAvailable())
			{
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.BulletCamera, skinRef));
			}

			if (IsIntelScenePossible())
			{
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.Intel, skinRef));
			}

			if (IsPVPWinSceneAvailable())
			{
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.PVPWin, skinRef));
			}

			if (HaveSpecialPVPOpponentCutscene())
			{
				PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>(PrototypeGame.Mission.OpponentSkinId);

				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.PVPPreWin, skin));
			}

			if (IsBombSceneAvailable())
			{
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.BombWin, skinRef));
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.BombFail, skinRef));
			}

			if (IsStealthSceneAvailable())
			{
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.StealthWin, skinRef));
				_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.StealthFail, skinRef));
			}

			// PVEWin and both fail sequences are cached for every mission type.
			_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.PVEWin, skinRef));
			_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.FailByDeath, skinRef));
			_sequences.Add(LoadSequenceForObjective(ObjectiveFinalSequenceType.FailByTime, skinRef));
		}

		FinalSequence LoadSequenceForObjective(ObjectiveFinalSequenceType seqType, PlayerBodySkinRef skinRef)
		{
			FinalSequence result = null;

			if (seqType == ObjectiveFinalSequenceType.BulletCamera)
			{
				// The bullet camera is built in code; every other type is loaded from a cutscene
				// asset.
				result = BulletCamera.Create();
			}
			else
			{
				string tag = CutsceneConsts.GetObjectiveCutsceneTag(seqType, skinRef);

				List<OptionalAssetRef> assets = new List<OptionalAssetRef>(Env.play.GetAvailableOptionalAssetsByTag(tag));
				
				// One asset is picked at random among those tagged for this sequence type and
				// skin.
				OptionalAssetRef randomCutsceneRef = assets.GetRandom();

				string cutscenePath = randomCutsceneRef.path;
				// With low-quality cutscenes on, a random asset tagged with the same tag plus
				// "_low" replaces the path when one exists; otherwise the normal path is kept.
				if ( Env.qualitySettings.Quality.currentQuality.useLowQualityCutscenes)
				{
					// search for optional cutscene with low quality suffix
					List<OptionalAssetRef> assetsWithLowQuality = new List<OptionalAssetRef>(Env.play.GetAvailableOptionalAssetsByTag(tag + "_low"));
					if (assetsWithLowQuality.Count > 0)
					{
						cutscenePath =  assetsWithLowQuality.GetRandom().path;
					}
				}

				 
				Object obj = Utils.Load(cutscenePath);
				if (obj is DefaultCutsceneSettings)
				{
					DefaultCutsceneSettings settings = obj as DefaultCutsceneSettings;
					// The settings' cutsceneType picks the sequence class, and an unlisted type
					// falls back to EndSequence.
					switch (settings.cutsceneType)
					{
						case FinalSequenceType.PVEWin:
							result = EndSequence.Create(settings);
							break;

						case FinalSequenceType.Fail:
							result = PlayerFailSequence.Create(settings);
							break;

						case FinalSequenceType.Intel:
							result = IntelCutsceneSequence.Create(settings);
							break;

						case FinalSequenceType.Bomb:
							result = BombObjectiveSequence.Create(settings);
							break;

						case FinalSequenceType.Stealth:
							result = StealthCutsceneSequence.Create(settings);
							break;

						case FinalSequenceType.PVPWinWithSafe:
							result = PVPWinSequence.Create(settings);
							break;

						case FinalSequenceType.PVPWinWithKilling:
							result = PVPWinInRoomSequence.Create(settings);
							break;

						default:
							result = EndSequence.Create(settings);
							break;
					}
				}
				else if (obj is GlobalCutsceneSettings)
				{
					result = GlobalCutsceneSequence.Create(obj as GlobalCutsceneSettings);
				}
			}

			// The requested objective type is stamped on whichever class was built, so
			// GetFinalSequence matches by purpose; a PVPWin request may yield any of several
			// sequence classes.
			result.sequenceType = seqType;

			return result;
		}

		protected FinalSequence GetFinalSequence(ObjectiveFinalSequenceType objType)
		{
			// Returns the first cached sequence of that type, or null.
			return _sequences.Find(seq => { return seq.sequenceType == objType; } );
		}
		
		#endregion
	}
}
