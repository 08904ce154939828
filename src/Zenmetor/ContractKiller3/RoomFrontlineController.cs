/*
 * Keeps one room's nodes grouped by frontline and answers where enemies should stand. Start
 * buckets every node of Room.Nodes by Frontline and records the highest index, so Room.Setup must
 * run before it. Counting queries scan the room's units by the node each one is heading to. The
 * firing-node search begins at the player's frontline in the same room, or at 0 from another room.
 * It returns the free firing node nearest the asking unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RoomFrontlineController : MonoBehaviour
    {
        /// <summary>
        /// Extra frontlines added to the player's frontline when the search starts. Update sets it
        /// back to 0 once _waveSpawnTimer has run out.
        /// </summary>
        private int _enemiesfrontInc = 0;

        /// <summary>
        /// Nodes of the room keyed by frontline index, filled once in Start.
        /// </summary>
        private Dictionary<int, List<UnitNode>> _frontlines = new Dictionary<int, List<UnitNode>>();

        private float _waveSpawnTimer;

        private PlayerUnit _protagonist;

        private Room _room;

        /// <summary>
        /// Highest frontline seen in Start. It starts at 0, so negative frontlines never lower it.
        /// </summary>
        public int LastFrontline { get; private set; }

        /// <summary>
        /// Counts units that count toward frontline population and whose current travel or placing
        /// target sits on the given frontline. A unit that is both kinds is judged only by its
        /// travelling target, and a unit without an active behaviour is not counted.
        /// </summary>
        public int EnemiesCountOnFrontline(int frontlineIndex)
        {
            int enemiesInFrontCount = 0;

            foreach (var unit in _room.UnitController.Units)
            {
                if (!unit.IsCountedForFrontlinePopulation)
                    continue;

                if (unit is IActorTraveler)
                {
                    IActorTraveler traveler = unit as IActorTraveler;
                    if (traveler.travelingBehaviour != null)
                    {
                        if (traveler.travelingBehaviour.TargetNode.Frontline == frontlineIndex)
                        {
                            enemiesInFrontCount++;
                        }
                    }
                }
                else
                    if (unit is IActorPlaceable)
                    {
                        IActorPlaceable placeable = unit as IActorPlaceable;
                        if (placeable.placingBehaviour != null)
                        {
                            if (placeable.placingBehaviour.TargetNode.Frontline == frontlineIndex)
                            {
                                enemiesInFrontCount++;
                            }
                        }
                    }
            }

            return enemiesInFrontCount;
        }

        /// <summary>
        /// Same count as EnemiesCountOnFrontline but matched by the target node's zone.
        /// </summary>
        public int EnemiesCountOnZone(int zone)
        {
            int enemiesCount = 0;

            foreach (var unit in _room.UnitController.Units)
            {
                if (!unit.IsCountedForFrontlinePopulation)
                    continue;

                if (typeof(IActorTraveler).IsAssignableFrom(unit.GetType()))
                {
                    IActorTraveler traveler = unit as IActorTraveler;
                    if (traveler.travelingBehaviour != null)
                    {
                        if (traveler.travelingBehaviour.TargetNode.Zone == zone)
                        {
                            enemiesCount++;
                        }
                    }
                }
                else
                    if (typeof(IActorPlaceable).IsAssignableFrom(unit.GetType()))
                    {
                        IActorPlaceable placeable = unit as IActorPlaceable;
                        if (placeable.placingBehaviour != null)
                        {
                            if (placeable.placingBehaviour.TargetNode.Zone == zone)
                            {
                                enemiesCount++;
                            }
                        }
                    }
            }

            return enemiesCount;
        }


        public bool IsPlayerOnFrontline(int frontlineIndex)
        {
            if (GetProtagonist().travelingBehaviour.CurrentNode.Frontline == frontlineIndex)
                return true;

            return false;
        }

        public PlayerNode GetPlayerNode()
        {
            return GetProtagonist().travelingBehaviour.TargetNode as PlayerNode;
        }

        /// <summary>
        /// A frontline with no entry gives a new empty list after a log line. Otherwise FindAll
        /// returns a new filtered list, so callers may change it without touching _frontlines.
        /// </summary>
        public List<UnitNode> GetFrontlineNodes(int frontlineIndex, int zone)
        {
            List<UnitNode> retval = null;
            _frontlines.TryGetValue(frontlineIndex, out retval);
            if (retval == null)
            {
                Debug.Log("No nodes on frontline: " + frontlineIndex);
                return new List<UnitNode>();
            }

            retval = retval.FindAll(delegate (UnitNode node) { return (node.Zone == zone); })
                ;

            return retval;
        }

        /// <summary>
        /// Gathers the nodes of all frontlines into a new list, then drops those outside the zone.
        /// </summary>
        public List<UnitNode> GetZoneNodes(int zone)
        {
            List<UnitNode> retval = new List<UnitNode>();

            foreach (var pair in _frontlines)
            {
                retval.AddRange(pair.Value);
            }

            retval.RemoveAll(delegate (UnitNode node) { return !(node.Zone == zone); });

            if (retval == null)
            {
                Debug.Log("No nodes on zone: " + zone);
            }

            return retval;
        }

        /// <summary>
        /// True only when the player's current node allows shots from the enemy node's zone and
        /// both nodes belong to the same room.
        /// </summary>
        public bool CanShootAtPlayer(UnitNode enemyNode)
        {
            PlayerNode playerNode = GetProtagonist().travelingBehaviour.CurrentNode as PlayerNode;
            if (playerNode.CanShootFrom(enemyNode.Zone) && enemyNode.ParentRoom == playerNode.ParentRoom)
                return true;

            return false;
        }

        /// <summary>
        /// Covered firing groups are tried first, and single free firing nodes are the fallback.
        /// Null means neither exists on that frontline and zone.
        /// </summary>
        private List<EnemyFiringNode> TryGetFiringNodesOnFrontline(int frontline, int zone)
        {
            RoomNodes nodes = _room.Nodes;
            List<EnemyFiringNode> availablePlacings = nodes.GetFreeCoveredFirinigNodesGroup(frontline, zone);

            if (availablePlacings == null)
            {
                availablePlacings = nodes.GetFreeFiringNodes(frontline, zone);
            }

            return availablePlacings;
        }

        /// <summary>
        /// Returns firstAvailableFrontline in the same room and 0 otherwise; the node and unit
        /// count are not used.
        /// </summary>
        private int GetDesiredFront(int firstAvailableFrontline, UnitNode unitNode, bool inSameRoom, int unitsCount)
        {
            int front;
            if (inSameRoom)
                front = firstAvailableFrontline;
            else
                front = 0;

            return front;
        }

        /// <summary>
        /// Steps by increment until a frontline has firing nodes or the index leaves the range from
        /// firstFront to LastFrontline. Null means the walk ran out.
        /// </summary>
        private List<EnemyFiringNode> FindFiringFrontline(int startingFront, int zone, int increment, int firstFront)
        {
            int front = startingFront;
            List<EnemyFiringNode> nodesList;

            do
            {
                nodesList = TryGetFiringNodesOnFrontline(front, zone);
                if (nodesList == null)
                    front += increment;
            }
            while (nodesList == null &&
                   front <= _room.FrontlineController.LastFrontline &&
                   front >= firstFront);

            return nodesList;
        }

        private List<EnemyFiringNode> FindFreeFiringNodes(UnitNode currentNode)
        {
            // Compares this room with the room of the player's target node.
            bool inSameRoom = _room == _room.FrontlineController.GetPlayerNode().ParentRoom.GetComponent<Room>();
            int firstFront;
            if (inSameRoom)
                firstFront = _room.FrontlineController.GetPlayerNode().Frontline + _enemiesfrontInc;
            else
                firstFront = 0;

            // Since GetDesiredFront gives back firstFront here, the downward pass can test only
            // the starting frontline before dropping below firstFront. The upward pass then walks
            // to LastFrontline. Example: player on frontline 2, offset 0, LastFrontline 4 tries 2
            // first, then 2, 3 and 4.
            int front = GetDesiredFront(firstFront, currentNode, inSameRoom, _room.UnitController.Units.Count);
            int zone = currentNode.Zone;
            List<EnemyFiringNode> nodesList = FindFiringFrontline(front, zone, -1, firstFront);

            return nodesList == null ? FindFiringFrontline(front, zone, 1, firstFront) : nodesList;
        }

        /// <summary>
        /// Compares squared distances to avoid square roots. On a tie the earlier node is kept, and
        /// an empty list gives null.
        /// </summary>
        private EnemyFiringNode FindClosestFiringNode(List<EnemyFiringNode> nodesList, UnitNode currentNode)
        {
            float shortestDistance = 0;
            EnemyFiringNode shortestDistanceNode = null;

            foreach (EnemyFiringNode node in nodesList)
            {
                float sqrMagnitude = (node.transform.position - currentNode.transform.position).sqrMagnitude;
                if (shortestDistanceNode == null || sqrMagnitude < shortestDistance)
                {
                    shortestDistanceNode = node;
                    shortestDistance = sqrMagnitude;
                }
            }

            return shortestDistanceNode;
        }

        /// <summary>
        /// Null when no frontline in range has free firing nodes.
        /// </summary>
        public EnemyFiringNode GetRandomFreeFiringNode(UnitNode currentNode)
        {
            List<EnemyFiringNode> nodesList = FindFreeFiringNodes(currentNode);
            if (nodesList != null)
            {
                return FindClosestFiringNode(nodesList, currentNode);
            }

            return null;
        }

        private void Start()
        {
            _room = gameObject.GetComponent<Room>();

            // Needs Room.Nodes, so Room.Setup must already have run when this Start executes.
            foreach (var node in _room.Nodes.GetAllNodes())
            {
                if (!_frontlines.ContainsKey(node.Frontline))
                    _frontlines.Add(node.Frontline, new List<UnitNode>());

                _frontlines[node.Frontline].Add(node);

                if (LastFrontline < node.Frontline)
                {
                    LastFrontline = node.Frontline;
                }
            }
        }

        private PlayerUnit GetProtagonist()
        {
            // The protagonist is fetched from the player controller on first use and cached
            // afterwards.
            if (_protagonist == null)
            {
                PlayerController controller = GameplayController.PlayerController;
                _protagonist = controller.Protagonist;
            }

            return _protagonist;
        }

        private void OnDestroy()
        {
            // Drops references so later calls fail instead of using a destroyed room.
            _room = null;
            _frontlines = null;
        }

        private void Update()
        {
            // Counts the timer down each frame; once it reaches zero or below, the frontline
            // offset goes back to 0.
            if (_waveSpawnTimer > 0)
                _waveSpawnTimer -= Time.deltaTime;
            else
                _enemiesfrontInc = 0;
        }
    }
}
