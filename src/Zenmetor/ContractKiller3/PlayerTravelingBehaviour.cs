/*
 * Moves the player between nodes. MoveToNode leaves cover, searches the current node's links for a
 * route to the target, and starts the leave-node behaviour. Its callback builds a navigation path,
 * gives it to root motion as a trajectory, and joins the update queue. Update watches the
 * remaining distance. Inside the arrival distance it starts the arrival behaviour and announces
 * arrival; crossing a recorded checkpoint sends a checkpoint message. PlaceOnNode teleports
 * instead and raises travelFinishedEvent at once; arrival raises it only when the arrival
 * behaviour calls back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class PlayerTravelingBehaviour : NodePlacingBehaviour, ITravelingBehaviour
    {
        private CoveringBehaviour _coveringBehaviour;
        private Zenmetor.Actor.IRootMotion _rootMotion;
        private Zenmetor.Actor.IMotionBehaviour _motionBehaviour;
        private PlayerNodeArrivalBehaviour _nodeArrivalBehaviour;
        private PlayerLeaveNodeBehaviour _leaveNodeBehaviour;

        private PlayerNodeLink.CrouchTypesEnum _crouchType;
        private PlayerNodeLink.CrouchingSideEnum _crouchingSide;
        private float _arrivalDistance;
        /// <summary>
        /// This is set once arrival starts, and Update does nothing until MoveToNode clears it.
        /// </summary>
        private bool _isArrive;

        private UnitNode _waitCheckPoint;
        /// <summary>
        /// This is the remaining path length at or below which the checkpoint counts as passed.
        /// </summary>
        private float _checkPointDistance;

        public event Action<UnitNode> travelFinishedEvent;

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);

            _coveringBehaviour = ((ICharacterCovering)actor).coveringBehaviour;
            _motionBehaviour = ((IActorMotion)actor).motionBehaviour;
            _rootMotion = ((IActorMotion)actor).rootMotion;
            _nodeArrivalBehaviour = ((PlayerUnit)actor).nodeArrivalBehaviour;
            _leaveNodeBehaviour = ((PlayerUnit)actor).leaveNodeBehaviour;
        }

        public override void Update()
        {
            if (_isArrive)
                return;

            float dist = _rootMotion.GetDistanceToTarget();
            if (dist < _arrivalDistance)
            {
                // On completion the target becomes the current node and listeners are notified.
                // The player re-enters cover unless the target is a door node.
                _nodeArrivalBehaviour.PerformNodeArrival((PlayerNode)_targetNode, _crouchType, _crouchingSide
                    , delegate { _currentNode = _targetNode; RiseTravelFinishedEvent(_currentNode); if (!((PlayerNode)_targetNode).IsDoorNode) { _coveringBehaviour.HideInCover(); } });
                GameMessenger.Get<MessagePlayerArriveToNode>().Send((PlayerNode)_targetNode);

                _waitCheckPoint = null;
                _isArrive = true;
            }
            if (_waitCheckPoint != null)
            {
                // Example: a 20-unit path with the checkpoint 8 units along gives a distance of
                // 12. Once 12 or less remains, the checkpoint becomes the current node.
                if (_currentNode != _waitCheckPoint && dist <= _checkPointDistance)
                {
                    _currentNode = _waitCheckPoint;
                    GameMessenger.Get<MessageCheckPointTriggered>().Send();
                }
            }
        }

        public override void PlaceOnNode(UnitNode node)
        {
            _currentNode = _targetNode = node;

            actor.transform.position = _currentNode.transform.position;
            // XZ is pinned to the node with its forward rotation, and height is left to physics.
            _rootMotion.SetXZModeFixedPoint(_currentNode.transform.position, ((PlayerNode)_currentNode).NodeForwardRotation);
            _rootMotion.SetYModePhysics();

            RiseTravelFinishedEvent(_currentNode); 
        }

        /// <summary>
        /// Returns false with no current node, or when no link reaches the target. In that second
        /// case the target position alone is the fallback corner.
        /// </summary>
        private bool AnalysePath(UnitNode targetNode, out List<Vector3> corners, out bool useNavMesh, out PlayerNodeLink mainLink, out UnitNode checkPointCorner)
        {
            bool success = true;

            corners = new List<Vector3>();
            useNavMesh = true;
            mainLink = null;
            checkPointCorner = null;
            if (CurrentNode != null)
            {
                foreach (var link in CurrentNode.Links)
                {
                    // The search is depth-first, and the first link that reaches the target wins.
                    if (AnalysePathLink(targetNode, link, ref corners, ref useNavMesh, ref checkPointCorner))
                    {
                        mainLink = link as PlayerNodeLink;
                        break;
                    }
                }

                if (corners.Count == 0)
                {
                    corners.Add(targetNode.transform.position);
                    success = false;
                }
            }
            else
            {
                success = false;
            }
            return success;
        }
        private bool AnalysePathLink(UnitNode targetNode, UnitNodeLink link, ref List<Vector3> corners, ref bool useNavMesh, ref UnitNode checkPointCorner)
        {
            var node = (PlayerNode)link.LinkedNode;
            // The search stops at the target, at a node with no links, or at a non-transitional
            // node.
            if ((node == targetNode) || (node.Links.Count == 0) || (!node.IsTransitional))
            {
                if (node.Type == PlayerNode.NodeType.CheckPoint)
                    checkPointCorner = node;

                if (node == targetNode)
                {
                    corners.Add(node.transform.position);
                    useNavMesh = useNavMesh && link.UseNavMesh;
                    return true;
                }

                return false;
            }
            else
            {
                if (node.Type == PlayerNode.NodeType.CheckPoint)
                    checkPointCorner = node;

                foreach (var l in node.Links)
                {
                    var res = AnalysePathLink(targetNode, l, ref corners, ref useNavMesh, ref checkPointCorner);
                    if (res)
                    {
                        // Positions are prepended on the way back so corners run from near to far.
                        // Finish nodes add no corner.
                        if (node.Type != PlayerNode.NodeType.Finish)
                            corners.Insert(0, node.transform.position);
                        // Nav mesh use stays true only if every link on the found route allows it.
                        useNavMesh = useNavMesh && link.UseNavMesh;
                        return true;
                    }
                }
                return false;
            }
        }

        protected void RiseTravelFinishedEvent(UnitNode node)
        {
            if (travelFinishedEvent != null)
                travelFinishedEvent(node);
        }
        
        public void MoveToNode(UnitNode targetNode, float speed)
        {
            _targetNode = targetNode;
            _motionBehaviour.moveSpeed = speed;
            _coveringBehaviour.UnhideInCover();

            List<Vector3> corners;
            bool useNavMesh;
            PlayerNodeLink mainLink;
            UnitNode checkPointCorner;
            AnalysePath(targetNode, out corners, out useNavMesh, out mainLink, out checkPointCorner);
            // Crouch variants come only from the link that starts the found route.
            var crouchingVariants = (mainLink != null) ? mainLink.crouchVariants : null;



            _leaveNodeBehaviour.StartLeaveNode(((PlayerNode)_currentNode), ((PlayerNode)_targetNode), () =>
            {
                // This runs after the leave animation, so the path starts from wherever the actor
                // ended up.
                corners.Insert(0, actor.transform.position);

                _crouchType = ((crouchingVariants != null) && (crouchingVariants.Length > 0)) ? crouchingVariants[UnityEngine.Random.Range(0, crouchingVariants.Length)] : PlayerNodeLink.CrouchTypesEnum.Forward;
                _crouchingSide = (mainLink != null) ? mainLink.crouchingSide : PlayerNodeLink.CrouchingSideEnum.Right;

                // Trajectory
                var room = ((IActorInRoom)actor).roomBehaviour.CurrentRoom;
                var nav = new Navigation(room.RoomToNav, room.NavToRoom);
                // The navigation converts between room and nav space using the current room's
                // transforms.
                var targetCorners = new List<Vector3>(nav.CalculatePath(corners.ToArray(), useNavMesh));

                targetCorners.Add(_targetNode.transform.position);
                _rootMotion.SetXZModeTrajectory(targetCorners.ToArray(), (completed) =>
                {
                    // When the trajectory ends the behaviour leaves the queue. On completion, one
                    // more Update runs the arrival check against the final distance.
                    RemoveFromUpdateQue();
                    if (completed)
                        Update();
                });
                _rootMotion.SetYModePhysics();

                // CheckPoint
                _waitCheckPoint = checkPointCorner;
                if (_waitCheckPoint != null)
                {
                    PolylineMover trajectoryCalculatingMover = new PolylineMover(targetCorners.ToArray());
                    // The checkpoint distance is measured along the same polyline the trajectory
                    // follows.
                    float traveledLength = trajectoryCalculatingMover.LengthAtPoint(_waitCheckPoint.transform.position);
                    _checkPointDistance = trajectoryCalculatingMover.Length - traveledLength;
                }

                // Arrival
                _arrivalDistance = _nodeArrivalBehaviour.RequiredNodeArrivalDistance((PlayerNode)targetNode, _crouchType, _crouchingSide);
                _isArrive = false;

                // Is Running
                AddToUpdateQue();
            }, mainLink);
            ((Unit)actor).RiseNodeChangeStartedEvent();
        }
    }
}
