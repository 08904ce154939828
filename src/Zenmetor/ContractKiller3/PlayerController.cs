using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Messages;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player in a mission. It builds the protagonist (body, health, armour, weapons, the marks of
	/// the nodes it can go to, its throwable weapons and the equipped support drone) and reports it
	/// loaded; on level load it puts the protagonist on the first room's start node and sends the
	/// drone with it. It turns the input into moves between nodes (forward, left, right along the
	/// node's links), the zoom (the fire button's first tap; cover and moves zoom out), fire and
	/// reload, and the HUD's medkit button into a medkit used, changes rooms as the protagonist
	/// enters them, reports the protagonist's death, and at the end plays the mission's final
	/// sequences one after another.
	/// </summary>
	public class PlayerController : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber,
		LevelLoadedMessage.ISubscriber, MessageObjectiveResult.ISubscriber, MessageMedkitBonusEffect.ISubscriber
	{
		const string PROTAGONIST_NAME = "Protagonist";

		readonly List<PlayerWeapon> _weapons = new List<PlayerWeapon>();
		PlayerWeapon _currentWeapon;
		SupportDrone.SupportDrone _supportDrone;
		bool _fireHeld;
		float _nextShotTime;
		bool _finalSequenceStarted;
		readonly PlayerSounds _sounds = new PlayerSounds();
		float _medkitBonus;
		float _medkitReadyTime;

		public PlayerUnit Protagonist { get; private set; }

		public PlayerCameraController PlayerCameraController { get; private set; }

		public bool Loaded { get; private set; }

		/// <summary>
		/// True while the protagonist runs from a room's entrance to its start node; enemies don't
		/// see it then.
		/// </summary>
		public bool isPlayerRunToStartNode { get; private set; }

		/// <summary>
		/// How many hits the worn armour took in this mission.
		/// </summary>
		public float CurrentArmorSufferedDamage
		{
			get
			{
				var armored = Protagonist != null ? Protagonist.destructible as ArmoredDestructible : null;
				var armor = armored != null ? armored.GetArmor() as Armor : null;
				return armor != null ? armor.GetSufferedDamage() : 0f;
			}
		}

		void Awake()
		{
			PlayerCameraController = GetComponentInChildren<PlayerCameraController>();
			if (PlayerCameraController == null)
				PlayerCameraController = gameObject.AddComponent<PlayerCameraController>();

			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
			GameMessenger.Get<MessageMedkitBonusEffect>().Subscribe(this);
			_sounds.Init();
		}

		void Start()
		{
			StartCoroutine(LoadCoroutine());
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			_sounds.Release();
			if (Protagonist != null)
			{
				Protagonist.destructedEvent -= OnProtagonistDestructed;
				Protagonist.travelingBehaviour.travelFinishedEvent -= OnTravelFinished;
			}
		}

		#region Loading

		IEnumerator LoadCoroutine()
		{
			yield return null;

			LoadProtagonist();
			yield return null;

			LoadWeapons();
			LoadSupportDrone();
			PlayerNodeMarks.Create(gameObject);
			PlayerUsableWeaponController.Create(gameObject, Protagonist);

			Loaded = true;
			GameMessenger.Get<PlayerLoadedMessage>().Send();
			GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.Player, Protagonist);
		}

		/// <summary>
		/// The body of the equipped skin, with the health of the equipped base and the equipped
		/// armour.
		/// </summary>
		void LoadProtagonist()
		{
			var inventory = Env.play.rules.gameState.Inventory;
			var skin = Env.play.reference.Get<PlayerBodySkinRef>(inventory.GetEquippedBodySkin());

			GameObject body = skin != null && !string.IsNullOrEmpty(skin.carcassPrefab) ? Utils.LoadAndInstantiate(skin.carcassPrefab) : null;
			if (body == null)
			{
				body = new GameObject(PROTAGONIST_NAME);
				body.AddComponent<PlayerDestructible>();
				body.AddComponent<PlayerUnit>();
			}
			body.transform.parent = transform;

			Protagonist = body.GetComponent<PlayerUnit>();
			Protagonist.team = Team.Ally;
			Protagonist.destructible.totalHP = Env.play.GetEquippedBaseDescriptor().player_health;
			Protagonist.destructible.Reset();

			var armored = Protagonist.destructible as ArmoredDestructible;
			ArmorData armor = inventory.GetEquippedArmor();
			if (armored != null && armor != null)
				armored.ApplyArmor(new Armor(armor));

			Protagonist.weaponBehaviour.Init(Protagonist);
			Protagonist.destructedEvent += OnProtagonistDestructed;
			Protagonist.travelingBehaviour.travelFinishedEvent += OnTravelFinished;
			Protagonist.Activate();

			// The rooms are loaded before the gameplay: the protagonist is in the first one from now
			// on (the objective looks at its room when the gameplay has loaded), and enters it on level load.
			if (Level.Instance.Rooms.Count > 0)
				Protagonist.roomBehaviour.SetRoom(Level.Instance.Rooms[0]);
		}

		/// <summary>
		/// The equipped weapons of the types that the mission's wave sets allow, as the loader loads
		/// their packs.
		/// </summary>
		void LoadWeapons()
		{
			foreach (string weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				PlayerWeaponDescriptor descriptor = Env.player.GetWeapon(weaponId);
				if (descriptor == null)
					continue;

				bool allowsWeapon(RoomWaveSet ws) { return ws.Weapon1 == descriptor.type || ws.Weapon2 == descriptor.type; }

				if (!PrototypeGame.Mission.Ref.room_wave_sets.Exists(allowsWeapon))
					continue;

				PlayerWeapon weapon = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, Protagonist);
				weapon.Hide();
				_weapons.Add(weapon);
			}
		}

		/// <summary>
		/// The equipped support drone with its equipped weapons; it stays hidden until the level has
		/// loaded.
		/// </summary>
		void LoadSupportDrone()
		{
			var inventory = Env.play.rules.gameState.Inventory;
			if (inventory.HasAnySupportDrone())
				_supportDrone = SupportDrone.SupportDrone.Create(SupportDrone.SupportDrone.Type.PLAYER_DRONE, Protagonist,
					inventory.GetSupportDrone(), Env.play.rules.GetEquippedSupportDroneWeaponsData());
		}

		#endregion

		FirstPersonBehaviour Hands
		{
			get { return ((PlayerWeaponBehaviour)Protagonist.weaponBehaviour).firstPersonBehaviour; }
		}

		#region Public interface

		/// <summary>
		/// The point enemies shoot at.
		/// </summary>
		public Vector3 AimpointTargeter()
		{
			return Protagonist != null ? Protagonist.aimPoint : transform.position;
		}

		/// <summary>
		/// True from the moment the protagonist starts leaving a node until it has arrived at the
		/// next one.
		/// </summary>
		public bool IsPlayerMoving()
		{
			if (Protagonist == null)
				return false;

			var traveling = Protagonist.travelingBehaviour;
			return isPlayerRunToStartNode
				|| traveling.CurrentNode != traveling.TargetNode
				|| Protagonist.leaveNodeBehaviour.leavingInProgress
				|| Protagonist.nodeArrivalBehaviour.arriveInProgress;
		}

		/// <summary>
		/// The protagonist may move to a node linked from the one it stands on while the gameplay
		/// goes on. Doors and the finish open only when the room is cleared, as does a node further in
		/// when the objective does not let the player change frontlines.
		/// </summary>
		public bool PlayerCanChangeNode(PlayerNode node)
		{
			if (!Loaded || node == null || IsPlayerMoving() || !GameplayController.isGameplayActive)
				return false;

			var current = Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			if (current == null || !current.Links.Exists(l => l.LinkedNode == node))
				return false;

			Room room = Protagonist.roomBehaviour.CurrentRoom;
			bool roomCleared = room == null || room.UnitController.Units.Count == 0;
			if (node.IsDoorNode || node.Type == PlayerNode.NodeType.Finish)
				return roomCleared;

			if (node.Frontline > current.Frontline && !GameplayController.ObjectiveController.Objective.CanChangeFrontline)
				return roomCleared;

			return true;
		}

		/// <summary>
		/// The HUD's medkit button: a medkit heals the protagonist by its health and the mission's bonus,
		/// and the next one waits its cooldown. With none left, or while it cools down, nothing happens.
		/// </summary>
		public void UseMedkit()
		{
			string medkitId = CountableItem.id(CountableItemType.medkit);
			if (Time.time < _medkitReadyTime || Env.play.rules.gameState.Inventory.GetCountableItemCount(medkitId) == 0)
				return;

			var medkit = Env.play.reference.Get<MedkitRef>(medkitId);
			Protagonist.destructible.Heal(medkit.health * (1 + _medkitBonus));
			GameMessenger.Get<MessageUnitHealthChanged>().Send(Protagonist);
			_sounds.Play(PlayerSounds.Sound.UseMedkit);
			GameplayController.ConsumeItem(medkitId);
			_medkitReadyTime = Time.time + medkit.cooldown;
		}

		/// <summary>
		/// Shows or hides the protagonist's own body (it is hidden in the first-person view).
		/// </summary>
		public void SetPlayerModelVisibility(bool visible)
		{
			if (Protagonist == null)
				return;

			foreach (Renderer modelRenderer in Protagonist.GetComponentsInChildren<Renderer>(true))
				modelRenderer.enabled = visible;
		}

		#endregion

		#region Messages

		public void OnLevelLoaded()
		{
			if (Level.Instance.Rooms.Count == 0)
				return;

			Room room = Level.Instance.Rooms[0];
			var start = room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)) as PlayerNode;
			EnterRoom(room);
			if (start != null)
				Protagonist.travelingBehaviour.PlaceOnNode(start);

			if (_supportDrone != null)
			{
				_supportDrone.Activate();
				GameMessenger.Get<UnitSpawnedMessage>().Send(UnitSpawnedMessage.Type.PlayerDrone, _supportDrone);
			}
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (!Loaded || !GameplayController.isGameplayActive)
				return;

			switch (inputType)
			{
				case MessageInput.Type.Fire:
					// The fire button zooms the view in first; zoomed, it shoots.
					if (pressed && _currentWeapon != null && !PlayerCameraController.isZoomed)
						PlayerCameraController.ZoomIn(Hands, _currentWeapon.zoomingFov);
					else
						SetFiring(pressed);
					break;
				case MessageInput.Type.Reload:
					if (pressed && _currentWeapon != null)
						_currentWeapon.StartReload();
					break;
				case MessageInput.Type.Crouch:
					if (pressed)
					{
						PlayerCameraController.ZoomOut(Hands);
						Protagonist.coveringBehaviour.SetExposed(!Protagonist.coveringBehaviour.isExposed);
					}
					break;
				case MessageInput.Type.Forward:
				case MessageInput.Type.Left:
				case MessageInput.Type.Right:
					if (pressed)
						MoveTo(FindLinkedNode(inputType));
					break;
			}
		}

		/// <summary>
		/// The mission's medkit bonus, a share of the medkit's health added to it.
		/// </summary>
		public void OnMedkitBonusEffect(float value)
		{
			_medkitBonus = value;
		}

		public void OnObjectiveResult(ObjectiveResult result)
		{
			SetFiring(false);
			if (!_finalSequenceStarted)
			{
				_finalSequenceStarted = true;
				StartCoroutine(FinalSequenceCoroutine());
			}
		}

		#endregion

		void Update()
		{
			if (!_fireHeld || _currentWeapon == null || Time.time < _nextShotTime)
				return;

			if (!_currentWeapon.CheckPossibilityForStartShot())
			{
				if (!_currentWeapon.IsOverheated() && !_currentWeapon.isReloading)
					_currentWeapon.StartReload();
				return;
			}

			Vector3 direction = Protagonist.aimingBehaviour.lookDirection;
			for (int i = 0; i < _currentWeapon.bulletsInBurst && _currentWeapon.CheckShotAbility(); ++i)
				_currentWeapon.MakeShot(direction, 1f);
			_nextShotTime = Time.time + _currentWeapon.shotInterval * Mathf.Max(1, _currentWeapon.bulletsInBurst);
		}

		void SetFiring(bool firing)
		{
			if (_fireHeld == firing)
				return;

			_fireHeld = firing;
			if (_currentWeapon != null)
				_currentWeapon.SetShootingState(firing);
			if (Protagonist != null)
				Protagonist.coveringBehaviour.SetExposed(firing);
		}

		/// <summary>
		/// The linked node most ahead of (Forward), most to the left of or most to the right of the
		/// node the protagonist stands on; null when there is none that way.
		/// </summary>
		PlayerNode FindLinkedNode(MessageInput.Type direction)
		{
			var current = Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			if (current == null)
				return null;

			Vector3 wanted = direction == MessageInput.Type.Forward ? current.transform.forward
				: direction == MessageInput.Type.Left ? -current.transform.right : current.transform.right;

			PlayerNode best = null;
			float bestDot = 0f;
			foreach (UnitNodeLink link in current.Links)
			{
				var node = link.LinkedNode as PlayerNode;
				if (node == null)
					continue;

				Vector3 toNode = node.transform.position - current.transform.position;
				float dot = toNode.sqrMagnitude > 0f ? Vector3.Dot(toNode.normalized, wanted) : 0f;
				if (best == null || dot > bestDot)
				{
					best = node;
					bestDot = dot;
				}
			}
			return best != null && (bestDot > 0f || direction == MessageInput.Type.Forward) ? best : null;
		}

		void MoveTo(PlayerNode node)
		{
			if (!PlayerCanChangeNode(node))
				return;

			SetFiring(false);
			PlayerCameraController.ZoomOut(Hands);
			GameMessenger.Get<MessagePlayerMoveToNode>().Send(node);
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Send(node);
			Protagonist.travelingBehaviour.MoveToNode(node, Protagonist.runSpeed);
		}

		void OnTravelFinished(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			if (playerNode == null)
				return;

			Room room = playerNode.ParentRoom != null ? playerNode.ParentRoom.GetComponent<Room>() : null;
			if (room != null && room != Protagonist.roomBehaviour.CurrentRoom)
				EnterRoom(room);

			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(playerNode);
		}

		void EnterRoom(Room room)
		{
			Protagonist.roomBehaviour.SetRoom(room);
			room.Activate();
			SelectWeaponForRoom(room);
			GameMessenger.Get<MessagePlayerChangedRoom>().Send(room);
		}

		/// <summary>
		/// The first equipped weapon of a type the room allows; none when none fits.
		/// </summary>
		void SelectWeaponForRoom(Room room)
		{
			if (_weapons.Count == 0)
				return;

			var allowed = new List<WeaponType>(room.GetAvailableWeapons());
			PlayerWeapon weapon = _weapons.Find(w => allowed.Contains(w.type));
			if (weapon == _currentWeapon)
				return;

			if (_currentWeapon != null)
				_currentWeapon.Hide();
			_currentWeapon = weapon;
			if (_currentWeapon == null)
				return;
			_currentWeapon.Show();

			var weaponBehaviour = Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
			weaponBehaviour.weapon = _currentWeapon;
			weaponBehaviour.InstantChangeWeapon();
			GameMessenger.Get<MessageAmmoChanged>().Send(_currentWeapon, _currentWeapon.ammo, _currentWeapon.ammoCapacity);
		}

		void OnProtagonistDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			SetFiring(false);
			GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
		}

		/// <summary>
		/// The sequences the objective queued play in order; the mission ends when the last is done.
		/// </summary>
		IEnumerator FinalSequenceCoroutine()
		{
			// The objective queues its sequences in the frame it sets its result.
			yield return new WaitForEndOfFrame();

			GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.STARTED);

			var sequences = GameplayController.ObjectiveController.FinalSequences;
			foreach (FinalSequence sequence in sequences != null ? new List<FinalSequence>(sequences) : new List<FinalSequence>())
			{
				if (sequence == null)
					continue;

				bool done = false;
				sequence.onComplete += skipped => done = true;
				sequence.StartSequence(true);
				while (!done)
					yield return null;
			}

			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Finished);
		}
	}
}
