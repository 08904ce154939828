/*
 * Sets up one room loaded from its own scene and links it into the level. Awake moves the root to
 * the origin, removes cameras, registers with Level, strips objects according to quality settings
 * and sorts the lights. Init adds the unit and frontline controllers and subscribes to door-opened
 * messages. Setup picks the node set and finds the enter and exit points, which ConnectTo and
 * SpawnDoors then rely on, so Setup must run before them. Activate enables the room and spawns its
 * units, and OnDestroy removes the message subscription.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Messages;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

#endregion

namespace Zenmetor.ContractKiller3
{
    public class Room : MonoBehaviour, Message.ISubscriber, MessageDoorOpened.ISubscriber
    {
        private const string UNUSED_DOOR_PARENT_NAME = "UnusedDoors";
        private const string UNUSED_DOOR_NAME_TEMPLATE = "UnusedDoor";
        /// <summary>
        /// Doors from unused connection points are spawned only when they are farther than this
        /// from every door already placed.
        /// </summary>
        private const float MIN_DISTANCE_BETWEEN_DOORS = 5f;


        public RoomNodes Nodes { get; private set; }
        public RoomUnitController UnitController { get; private set; }
        public RoomFrontlineController FrontlineController { get; private set; }

        public TicketSystem TicketSystem { get; private set; }

        /// <summary>
        /// Looks up the room's reference record by the GameObject name on every read; nothing is
        /// cached.
        /// </summary>
        public bool IsSniper
        {
            get {
                var roomRef = Env.play.reference.Get<RoomRef>(name);

                return roomRef.sniper;
            }
        }

        public bool IsUnique { get; private set; }

        [HideInInspector]
        public List<Light> RealLights = new List<Light>();

        [HideInInspector]
        public List<Light> LensLights = new List<Light>();


        [HideInInspector]
        public ShadowLight ShadowLight;

        [HideInInspector]
        public PostProcessConfiguration PostProcessConfiguration;


        /// <summary>
        /// Records a breadcrumb with the scene name first, then loads the scene on top of the
        /// scenes already loaded instead of replacing them.
        /// </summary>
        public static void LoadAdditive(string roomSceneName)
        {
            Env.crittercism.LeaveBreadcrumb($"add_level:{roomSceneName}");

            Application.LoadLevelAdditive(roomSceneName);
        }

        /// <summary>
        /// Empty placeholder objects that copy the pose of connection points inactive at Setup
        /// time; SpawnUnusedDoors may put doors on them.
        /// </summary>
        private List<GameObject> _unusedRoomConnectionPoints = new List<GameObject>();
        /// <summary>
        /// Position of every door made by CreateDoor; DistanceToClosestDoor uses it to keep doors
        /// apart.
        /// </summary>
        private List<Vector3> _spawnedDoorPositions = new List<Vector3>();

        /// <summary>
        /// Both stay identity until SetNavigationPivot runs, so RoomToNav and NavToRoom return
        /// their input unchanged before that.
        /// </summary>
        private Matrix4x4 _roomToNavMatrix = Matrix4x4.identity;
        private Matrix4x4 _navToRoomMatrix = Matrix4x4.identity;

        private Model.RoomWaveSet _roomSetup;

        private RoomConnectionPoint _enterPoint;
        private RoomConnectionPoint _exitPoint;
        public bool ExitDoorOpened { get; private set; }

        private List<AutomatedDoor> _spawnedDoors = new List<AutomatedDoor>();

        /// <summary>
        /// Moves this room so its enter point lands on the exit point of roomToConnectTo, then
        /// turns it to match. Example: exit at (10,0,0) and enter at (2,0,0) shift this room by
        /// (8,0,0). Both points come from Setup.
        /// </summary>
        public void ConnectTo(Room roomToConnectTo)
        {
            //We connent exit point of roonToConnectTo
            //+         and enter point of this room.

            var targetRoom        = roomToConnectTo;
            var connectableRoom = this;

            var targetRoomExitPoint   = targetRoom._exitPoint;
            var connectableRoomEnterPoint = connectableRoom._enterPoint;

            var roomPositionOffset = targetRoomExitPoint.transform.position - connectableRoomEnterPoint.transform.position;
            connectableRoom.transform.position += roomPositionOffset;

            var connectionPointRotationAngle =
                Quaternion.Angle(targetRoomExitPoint.transform.rotation, connectableRoomEnterPoint.transform.rotation);
            // Rotation is skipped when the two point orientations already agree.
            if (Mathf.Abs(connectionPointRotationAngle) > float.Epsilon)
            {
                // Relative rotation between the enter and exit orientations. It is split into
                // angle and axis so RotateAround can pivot about the enter point, which keeps the
                // translation already applied.
                var rotationDelta = Quaternion.Inverse(connectableRoomEnterPoint.transform.rotation) *
                                    targetRoomExitPoint.transform.rotation;
                float angle;
                Vector3 axis;
                rotationDelta.ToAngleAxis(out angle, out axis);

                connectableRoom.transform.RotateAround(
                    connectableRoomEnterPoint.transform.position, axis, angle);
            }
        }

        public void SetNavigationPivot(NavigationPivot pivot)
        {
            // World to room-local, then that local offset read as pivot-local and back to world: a
            // point at offset (1,0,0) from the room lands at offset (1,0,0) from the pivot. The
            // inverse is cached for NavToRoom.
            _roomToNavMatrix =
                pivot.transform.localToWorldMatrix *
                transform.worldToLocalMatrix;
            _navToRoomMatrix = _roomToNavMatrix.inverse;
        }

        public Vector3 RoomToNav(Vector3 p)
        {
            return _roomToNavMatrix.MultiplyPoint3x4(p);
        }

        public Vector3 RoomVectorToNav(Vector3 v)
        {
            // MultiplyVector ignores translation, so directions are only rotated and scaled.
            return _roomToNavMatrix.MultiplyVector(v);
        }

        public Vector3 NavToRoom(Vector3 p)
        {
            return _navToRoomMatrix.MultiplyPoint3x4(p);
        }

        void Test(Vector3 p)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            go.transform.position = _roomToNavMatrix.MultiplyPoint(p);
        }

        public Vector3 GetEnterPosition()
        {
            return _enterPoint.transform.position;
        }

        /// <summary>
        /// Units are spawned before objective nodes are chosen and before MessageRoomActivated is
        /// sent. The shadow keyword is global, so the most recently activated room decides it for
        /// all shaders.
        /// </summary>
        public void Activate()
        {
            gameObject.SetActive(true);
            UnitController.SpawnAllUnits();

            GameplayController.ObjectiveController.Objective.ChooseObjectiveNodes();

            GameMessenger.Get<MessageRoomActivated>().Send(this);

            if (GetComponentInChildren<ShadowLight>() == null)
            {
                Shader.DisableKeyword("SHADOWS_ON");
            }
            else
            {
                Shader.EnableKeyword("SHADOWS_ON");
            }
        }

        public void Destroy()
        {
            Object.Destroy(gameObject);
        }

        protected void Awake()
        {
            // The root goes to origin and identity rotation so ConnectTo starts from a known pose,
            // whatever pose the scene was saved with.
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.rotation = Quaternion.identity;

            DestroyRoomCameras(gameObject);

            // Registration comes after camera removal and before the quality-based stripping and
            // light sorting.
            Level.Instance.RegisterRoom(this);

            // remove non-opaque objects
            RemoveAlphaBlendObjects();
            RemoveObjectsForLowend();
            RemoveObjectsForNotLowend();

            CollectLights();
        }

        /// <summary>
        /// Sorts every active child light by the first rule that matches. A name containing "Real"
        /// means it is switched off and kept in RealLights. A LensEffect component means it is
        /// switched off and kept in LensLights. A ShadowLight means it is stored, and the last one
        /// found wins. Any other light's GameObject is destroyed.
        /// </summary>
        void CollectLights()
        {
            List<Light> lights = new List<Light>(GetComponentsInChildren<Light>());
            lights.ForEach(l =>
            {
                if (l.name.Contains("Real"))
                {
                    l.gameObject.SetActive(false);
                    RealLights.Add(l);
                }
                else
                    if (l.gameObject.GetComponent<LensEffect>() != null)
                    {
                        l.gameObject.SetActive(false);
                        LensLights.Add(l);
                    }
                    else
                        if (l.GetComponent<ShadowLight>() != null)
                        {
                            ShadowLight = l.GetComponent<ShadowLight>();
                        }
                        else
                        {
                            Destroy(l.gameObject);
                        }
            });
        }


#region DestroyObjectsOnLevelLoad

        void RemoveAlphaBlendObjects()
        {
            // Runs only when quality settings exist and ask for alpha objects to be removed. Glow
            // components are destroyed as components, not their GameObjects.
            if (Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.removeAlphaObjectsFromLevel)
            {
                StaticVolumetricGlow[] staticGlow = GetComponentsInChildren<StaticVolumetricGlow>(true);
                foreach (StaticVolumetricGlow svg in staticGlow)
                {
                    Destroy(svg);
                }

                DynamicVolumetricGlow[] dynamicGlow = GetComponentsInChildren<DynamicVolumetricGlow>(true);
                foreach (DynamicVolumetricGlow svg in dynamicGlow)
                {
                    Destroy(svg);
                }

                // Only renderers under the direct child named "Geometry" are checked, including
                // inactive ones.
                Transform geometry = transform.FindChild("Geometry");
                if (geometry != null)
                {
                    Renderer[] renderers = geometry.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer renderer in renderers)
                    {
                        foreach (Material material in renderer.sharedMaterials)
                            if (material.GetTag("Queue", false) == "Transparent")
                            {
                                Destroy(renderer);
                                break;
                            }
                    }
                }
            }
        }


        void RemoveObjectsForLowend()
        {
            // This and RemoveObjectsForNotLowend read the same flag with opposite sense, so only
            // one of the two marker kinds is removed. Neither runs without quality settings. Only
            // active marked objects are found.
            if (Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel)
            {
                DestroyForLowEnd[] objects = GetComponentsInChildren<DestroyForLowEnd>();
                foreach (DestroyForLowEnd o in objects)
                {
                    Destroy(o.gameObject);
                }
            }
        }

        void RemoveObjectsForNotLowend()
        {
            if (Env.qualitySettings != null && !Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel)
            {
                DestroyForNotLowEnd[] objects = GetComponentsInChildren<DestroyForNotLowEnd>();
                foreach (DestroyForNotLowEnd o in objects)
                {
                    Destroy(o.gameObject);
                }
            }
        }

#endregion

        void Start()
        {
        }

        public void Init(bool unique = true)
        {
            // The frontline controller's Start reads Nodes, so Setup must have run before that
            // Start is called.
            UnitController = gameObject.AddComponent<RoomUnitController>();
            FrontlineController = gameObject.AddComponent<RoomFrontlineController>();
            TicketSystem = new TicketSystem(new TicketSettings());

            // Paired with the Unsubscribe in OnDestroy; calling Init twice would subscribe again.
            GameMessenger.Get<MessageDoorOpened>().Subscribe(this);

            gameObject.AddComponent<RoomNodeVisualizer>();

            ExitDoorOpened = false;

            IsUnique = unique;
        }

        /// <summary>
        /// Resets the tickets and the exit-door flag only. Controllers, nodes and the subscription
        /// are kept.
        /// </summary>
        public void ReInit()
        {
            TicketSystem = new TicketSystem(new TicketSettings());
            ExitDoorOpened = false;
        }

        /// <summary>
        /// Builds the exit door first, then the enter door, then doors at unused points. This order
        /// lets the spacing check see the exit and enter doors.
        /// </summary>
        public void SpawnDoors()
        {
            if (_exitPoint)
            {
                var exitDoor = CreateDoor("_exit", _exitPoint.transform.position, _exitPoint.transform.rotation);

                // The finish node's child PlayerNodes in the exit door get this room as parent. A
                // child whose overpass type matches the finish entrance type becomes the finish
                // node's only link and makes the finish node transitional. If several match, the
                // last one wins because Links is cleared each time.
                var finishNode = Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish)) as PlayerNode;
                var childNodes = exitDoor.GetComponentsInChildren<PlayerNode>(true);
                for (int i = 0; i < childNodes.Length; i++)
                {
                    childNodes[i].SetParentRoom(gameObject);
                    if (finishNode.EntranceType == childNodes[i].NodeOverpassType)
                    {
                        var childNode = UnitNode.CreateLink<PlayerNodeLink>(childNodes[i]);
                        finishNode.Links.Clear();
                        finishNode.Links.Add(childNode);
                        finishNode.IsTransitional = true;
                    }
                }
            }

            if (_enterPoint)
            {
                var enterDoor = CreateDoor("_enter", _enterPoint.transform.position, _enterPoint.transform.rotation);

                // When a previous room exists, the player arrives through this door, so it is
                // shown as already opened and hidden.
                if (Level.Instance.GetPrevRoom(this) != null)
                {
                    enterDoor.MarkAsStartedAndHide();
                }
            }

            SpawnUnusedDoors();
        }

        /// <summary>
        /// Instantiates the room's door prefab at the given pose and keeps the first AutomatedDoor
        /// in it, inactive ones included. The door is moved directly under the room before any
        /// wrapper is destroyed, so it survives that destruction. The position and the door are
        /// recorded for spacing checks and ResetDoors.
        /// </summary>
        private AutomatedDoor CreateDoor(string namePostfix, Vector3 pos, Quaternion rot)
        {
            var doorPath = Env.play.reference.Get<RoomRef>(name).door_prefab_path;
            
            var doorGO = Utils.LoadAndInstantiate(doorPath);
						doorGO.name += namePostfix;
            doorGO.transform.parent = transform;
            doorGO.transform.position = pos;
            doorGO.transform.rotation = rot;

            var doors = doorGO.GetComponentsInChildren<AutomatedDoor>(true);
            var door = doors[0];
            door.SetParentRoom(this);
            door.name = doorGO.name;
            door.transform.parent = transform;
            _spawnedDoorPositions.Add(pos);

            _spawnedDoors.Add(door);
            
            if (doorGO != door.gameObject)
                Object.DestroyImmediate(doorGO);

            return door;
        }

        public WeaponType[] GetAvailableWeapons()
        {
            return _roomSetup.GetAvailableWeapons();
        }

        public CountableItemType[] GetAvailableConsumables()
        {
            return _roomSetup.GetAvailableConsumables();
        }

        /// <summary>
        /// The message goes to every subscribed room; only the room named in it marks its exit open
        /// and hands back units it has not used.
        /// </summary>
        public void OnDoorOpened(Room room)
        {
            if (room == this)
            {
                ExitDoorOpened = true;
                if (UnitController.Units.Count > 0)
                {
                    UnitController.ReturnNotUsedUnits();
                }
            }
        }

        public void Setup(Model.RoomWaveSet roomSetup)
        {
            // Endless missions always use the endless random selector. Otherwise a null NodeSet
            // means a random set and any other value selects that set.
            if (PrototypeGame.Mission.IsEndless)
            {
                Nodes = RoomNodes.Create(gameObject, new NodeSetSelectorEndlessRandom());
            }
            else
            {
                if (roomSetup.NodeSet == null)
                {
                    Nodes =
                        RoomNodes.Create(gameObject, new NodeSetSelectorRandom());
                }
                else
                {
                    Nodes =
                        RoomNodes.Create(gameObject, new NodeSetSelectorImplicit(roomSetup.NodeSet));
                }
            }

            // Runs after the node set is chosen and before the enter and exit lookups, so points
            // inactive at this moment become placeholders for unused doors.
            StoreUnusedDoorPoints();

            // Enter and exit are searched only inside the chosen node set; if no such point exists
            // the field stays null and the matching door is not spawned.
            _enterPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Enter);
            _exitPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Exit);

            _roomSetup = roomSetup;
        }

        /// <summary>
        /// Rebuilds the nodes and looks up enter and exit again. The unused-door placeholders from
        /// Setup are kept as they are.
        /// </summary>
        public void Reset()
        {
            Nodes.ReInit(gameObject);
            _enterPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Enter);
            _exitPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Exit);
        }

        public void SetLastRoomNodeSet(UnitNodesSet set)
        {
            Nodes.SetLastRoomNodeSet(set);
        }

        /// <summary>
        /// Destroys every spawned door at once, clears both tracking lists so spacing starts fresh,
        /// then spawns the doors again.
        /// </summary>
        public void ResetDoors()
        {
            for (int i = _spawnedDoors.Count - 1; i >= 0; i--)
            {
                DestroyImmediate(_spawnedDoors[i].gameObject);
            }

            _spawnedDoorPositions.Clear();
            _spawnedDoors.Clear();

            SpawnDoors();
        }


        void StoreUnusedDoorPoints()
        {
            // Each call creates a new "UnusedDoors" parent and adds to the existing list without
            // clearing it.
            GameObject parentGO = new GameObject(UNUSED_DOOR_PARENT_NAME);
            parentGO.transform.parent = transform;

            var connectionPoints = GetComponentsInChildren<RoomConnectionPoint>(true);
            foreach (var point in connectionPoints)
            {
                // activeInHierarchy also treats a point under an inactive parent as unused.
                if (!point.gameObject.activeInHierarchy)
                {
                    var unusedDoorGO = new GameObject(UNUSED_DOOR_NAME_TEMPLATE);
                    unusedDoorGO.transform.position = point.transform.position;
                    unusedDoorGO.transform.rotation = point.transform.rotation;
                    unusedDoorGO.transform.parent = parentGO.transform;
                    _unusedRoomConnectionPoints.Add(unusedDoorGO);
                }
            }
        }

        void SpawnUnusedDoors()
        {
            foreach (var unusedDoorGO in _unusedRoomConnectionPoints)
            {
                // A placeholder 3 units from the exit door is skipped (3 ≤ 5); one 6 units away
                // gets a door. Its position is then recorded, so later placeholders must keep
                // clear of it too. With no doors yet the distance is float.MaxValue, so a door is
                // spawned.
                if (DistanceToClosestDoor(unusedDoorGO.transform.position) > MIN_DISTANCE_BETWEEN_DOORS)
                {
                    CreateDoor("_unused", unusedDoorGO.transform.position, unusedDoorGO.transform.rotation);
                }
            }
        }

        float DistanceToClosestDoor(Vector3 fromPos)
        {
            // Starts at float.MaxValue so that an empty list counts as infinitely far.
            float distance = float.MaxValue;
            foreach (var doorPosition in _spawnedDoorPositions)
            {
                float curDistance = Vector3.Distance(fromPos, doorPosition);

                if (curDistance < distance)
                {
                    distance = curDistance;
                }
            }

            return distance;
        }

        static RoomConnectionPoint FindConnectionPoint(GameObject room, RoomConnectionPoint.PointType pointType)
        {
            // activeSelf checks only each point's own flag, so a point whose own flag is on counts
            // even under an inactive parent. The first match in hierarchy order is returned, or
            // null.
            var points = room.GetComponentsInChildren<RoomConnectionPoint>(true)
                .Where(s => s.gameObject.activeSelf);

            RoomConnectionPoint connectionPoint = null;
            foreach (var point in points)
            {
                if (point.Type == pointType)
                {
                    connectionPoint = point;
                    break;
                }
            }

            return connectionPoint;
        }

        static void DestroyRoomCameras(GameObject root)
        {
            DestroyAllChildrenOfType<Camera>(root);
        }

        static void DestroyAllChildrenOfType<T>(GameObject root) where T : Component
        {
            // Without includeInactive, only components on active objects are found; each one's
            // whole GameObject is removed at once.
            var childrenOfType = root.GetComponentsInChildren<T>();
            foreach (var child in childrenOfType)
            {
                Debug.Log("removing " + child);
                DestroyImmediate(child.gameObject);
            }
        }



        public void OnDestroy()
        {
            GameMessenger.Get<MessageDoorOpened>().Unsubscribe(this);
        }
    }
}
