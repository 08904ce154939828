/*
 * Drives the player's arrival at a cover or door node and steers it along a match-target curve.
 * PerformNodeArrival chooses a curve from the node kind, the node's overpass side and the crouch
 * type and side. It then sets animator parameters, starts the arrive or door-arrive action and
 * subscribes to the animator's transition tag events. When an arrival transition whose tag matches
 * a curve name starts, root motion follows that curve toward the node. When the crouch idle
 * transition ends, or the motion transition ends mid-arrival, FinishArrive runs the callback and
 * unsubscribes. Curves are loaded by name and cached per instance, and Init preloads every known
 * curve.
 */
using System.Collections.Generic;

using UnityEngine;
using CharacterActor = Zenmetor.CharacterActor;
using ContractKiller = Zenmetor.ContractKiller3;

namespace Zenmetor.Actor
{
public class PlayerNodeArrivalBehaviour : Actor.Behaviour
{
	private static int TAG_GO_TO_DOOR = Animator.StringToHash("exit_from_door_cover");
	private static int OPEN_DOOR_CURVE_ID = Animator.StringToHash("door_opening");
	private static int PLAYER_CAN_START_CONTROLL_CAMERA = Animator.StringToHash("player_controll_camera");
	private static int TAG_CROUCH = Animator.StringToHash("crouch_idle");
	private static int TAG_CONTINUE_RUNNING = Animator.StringToHash("motion");

	#region CURVE
	/// <summary>
	/// Keys are Animator.StringToHash of each curve name, so a transition tag matches only when it
	/// is spelled exactly as the curve name; for example, a transition tagged
	/// "arrive_left_to_right" starts curve matching. The values are also the list of curves that
	/// Init preloads.
	/// </summary>
	private Dictionary<int, string> AvailaibleTransitionsArriveStart =
	new Dictionary<int, string>()
	{
		{ Animator.StringToHash(ARRIVE_SIT_L_T_R_CURVE), ARRIVE_SIT_L_T_R_CURVE},
		{ Animator.StringToHash(ARRIVE_SIT_L_T_L_CURVE), ARRIVE_SIT_L_T_L_CURVE},
		
		{ Animator.StringToHash(ARRIVE_SIT_R_T_R_CURVE), ARRIVE_SIT_R_T_R_CURVE},
		{ Animator.StringToHash(ARRIVE_SIT_R_T_L_CURVE), ARRIVE_SIT_R_T_L_CURVE},
		
		{ Animator.StringToHash(ARRIVE_SIT_FWD_L_CURVE), ARRIVE_SIT_FWD_L_CURVE},
		{ Animator.StringToHash(ARRIVE_SIT_FWD_R_CURVE), ARRIVE_SIT_FWD_R_CURVE},
		
		{ Animator.StringToHash(ARRIVE_STAND_L_T_R_CURVE), ARRIVE_STAND_L_T_R_CURVE},
		{ Animator.StringToHash(ARRIVE_STAND_L_T_L_CURVE), ARRIVE_STAND_L_T_L_CURVE},
		
		{ Animator.StringToHash(ARRIVE_STAND_R_T_R_CURVE), ARRIVE_STAND_R_T_R_CURVE},
		{ Animator.StringToHash(ARRIVE_STAND_R_T_L_CURVE), ARRIVE_STAND_R_T_L_CURVE},
		
		{ Animator.StringToHash(ARRIVE_STAND_FWD_L_CURVE), ARRIVE_STAND_FWD_L_CURVE},
		{ Animator.StringToHash(ARRIVE_STAND_FWD_R_CURVE), ARRIVE_STAND_FWD_R_CURVE},
		
		{ Animator.StringToHash(ARRIVE_TO_DOOR_LEFT_CURVE), ARRIVE_TO_DOOR_LEFT_CURVE},
		{ Animator.StringToHash(ARRIVE_TO_DOOR_RIGHT_CURVE), ARRIVE_TO_DOOR_RIGHT_CURVE},

		{ Animator.StringToHash(ARRIVE_TO_AUTO_DOOR_LEFT_CURVE), ARRIVE_TO_AUTO_DOOR_LEFT_CURVE},
		{ Animator.StringToHash(ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE), ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE},
	};

	/// <summary>
	/// Prefix of the resource path for curves, as in "MatchTargeting/arrive_forward_left".
	/// </summary>
	public const string MATCH_TARGET_CURVE_PATH = "MatchTargeting/";
	private const string ARRIVE_SIT_FWD_L_CURVE = "arrive_forward_left";
	private const string ARRIVE_SIT_FWD_R_CURVE = "arrive_forward_right";
	private const string ARRIVE_SIT_R_T_L_CURVE = "arrive_right_to_left";
	private const string ARRIVE_SIT_R_T_R_CURVE = "arrive_right_to_right";
	private const string ARRIVE_SIT_L_T_R_CURVE = "arrive_left_to_right";
	private const string ARRIVE_SIT_L_T_L_CURVE = "arrive_left_to_left";
	private const string ARRIVE_STAND_FWD_R_CURVE = "stand_arrive_forward_right";
	private const string ARRIVE_STAND_FWD_L_CURVE = "stand_arrive_forward_left";
	private const string ARRIVE_STAND_R_T_L_CURVE = "stand_arrive_right_to_left";
	private const string ARRIVE_STAND_R_T_R_CURVE = "stand_arrive_right_to_right";
	private const string ARRIVE_STAND_L_T_R_CURVE = "stand_arrive_left_to_right";
	private const string ARRIVE_STAND_L_T_L_CURVE = "stand_arrive_left_to_left";
	private const string ARRIVE_TO_DOOR_RIGHT_CURVE = "arrive_to_door_right";
	private const string ARRIVE_TO_DOOR_LEFT_CURVE = "arrive_to_door_left";

	private const string ARRIVE_TO_AUTO_DOOR_LEFT_CURVE = "arrive_to_automated_door_left";
	private const string ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE = "arrive_to_automated_door_right";

	/// <summary>
	/// Values written to BaseLayerAction for a normal arrival and a door arrival; 0 clears the
	/// action.
	/// </summary>
	private const int ARRIVE_ACTION_ID = 60;
	private const int ARRIVE_TO_DOOR_ACTION_ID = 61;
	#endregion

	#region METHODS
	public override void Init(Actor actor)
	{
		base.Init(actor);
		_animationBeh = (actor as CharacterActor.ICharacterAnimation).animationBehaviour;
		_rootMotion = (actor as IActorMotion).rootMotion;
		_motionBehaviour = (actor as IActorMotion).motionBehaviour;

		// Loads all 16 curves up front; a curve that fails to load is not cached and is retried on
		// each later request.
		_curvesCache = new Dictionary<string, MatchTargetCurve>();
		foreach (var curveName in AvailaibleTransitionsArriveStart.Values)
		{
			GetCurveByName(curveName);
		}
	}

	/// <summary>
	/// isDoorOpened becomes true when the door-opening parameter fires during a door arrival, and
	/// is reset at the start of each arrival.
	/// </summary>
	public bool isDoorOpened { get; private set; }
	/// <summary>
	/// arriveInProgress is true from the start of curve matching until FinishArrive(true) runs.
	/// </summary>
	public bool arriveInProgress { get; private set; }
	public MatchTargetCurve arriveCurve { get { return _currentCurve; } }

	public override void Cleanup()
	{
		_animationBeh = null;
		_rootMotion = null;
		_motionBehaviour = null;
		base.Cleanup();
	}

	public void PerformNodeArrival(ContractKiller.PlayerNode targetNode
		, ContractKiller.PlayerNodeLink.CrouchTypesEnum crouchType
		, ContractKiller.PlayerNodeLink.CrouchingSideEnum crouchSide
		, System.Action onFinished)
	{
		// These handlers stay subscribed until FinishArrive(true) removes them.
		_animationBeh.baseLayerTransitionTagEventStart += OnTransitionStarted;
		_animationBeh.baseLayerTransitionTagEventEnd += OnTransitionEnded;

		string COVER_CURVE = GetCurveName(targetNode, crouchType, crouchSide);

		// The curve is looked up again only when the name changes, so calling
		// RequiredNodeArrivalDistance earlier for the same node leaves the curve ready.
		if (_currentCurve == null || COVER_CURVE != _currentCurve.name)
		{
			_currentCurve = GetCurveByName(COVER_CURVE);
		}

		_onFinished = onFinished;
		_targetNode = targetNode;
		isDoorOpened = false;
		arriveInProgress = false;
		_motionBehaviour.moveSpeed = 0.0f;
		// side is true for every overpass type other than Left.
		_animationBeh.animator.SetBool("side",_targetNode.NodeOverpassType != ContractKiller.PlayerNode.OverpassType.Left);
		_animationBeh.animator.SetBool("isStanding", _targetNode.IsStandingNode);
		// When the animator parameter fires, camera control is handed back to the player through a
		// game message.
		_animationBeh.AddParameterWatch(PLAYER_CAN_START_CONTROLL_CAMERA, ControllCamera);

		if (targetNode.IsDoorNode)
		{
			_animationBeh.BaseLayerAction = ARRIVE_TO_DOOR_ACTION_ID;
			_animationBeh.animator.SetInteger("door_type", (int)_targetNode.TypeOfDoor);
			_animationBeh.AddParameterWatch(OPEN_DOOR_CURVE_ID, OpenDoor);
		}
		else
		{
			_animationBeh.BaseLayerAction = ARRIVE_ACTION_ID;
			// arrive is 0 for Forward or any other crouch type, -1 for Flip or Slide to the left,
			// and 1 for Flip or Slide to any other side.
			int value = 0;
				
			if (crouchType == ContractKiller.PlayerNodeLink.CrouchTypesEnum.Flip ||
				crouchType == ContractKiller.PlayerNodeLink.CrouchTypesEnum.Slide)
			{
				value = (crouchSide == ContractKiller.PlayerNodeLink.CrouchingSideEnum.Left) ? -1 : 1;
			}

			_animationBeh.animator.SetInteger("arrive", value);
		}
	}

	/// <summary>
	/// Returns the chosen curve's required distance to cover, or 0 when the curve could not be
	/// loaded; the curve is also kept as the current one.
	/// </summary>
	public float RequiredNodeArrivalDistance(ContractKiller.PlayerNode targetNode, ContractKiller.PlayerNodeLink.CrouchTypesEnum crouchType, ContractKiller.PlayerNodeLink.CrouchingSideEnum crouchSide)
	{
		string COVER_CURVE = GetCurveName(targetNode, crouchType, crouchSide);

		if (_currentCurve == null || COVER_CURVE != _currentCurve.name)
		{
			_currentCurve = GetCurveByName(COVER_CURVE);
		}

		if (_currentCurve != null)
			return _currentCurve.requiredDistanceToCover;
		else
			return 0;
	}

	private void ControllCamera ()
		{
		ContractKiller.GameMessenger.Get<ContractKiller.MessagePlayerControllCamera>().Send(true);
		}

	private void OpenDoor()
	{
		ContractKiller.GameMessenger.Get<ContractKiller.MessagePlayerStartOpeningDoor>().Send(_targetNode);
		isDoorOpened = true;
	}

	/// <summary>
	/// Maps a node and its crouch settings to a curve name. Door nodes use a left or right curve by
	/// overpass side, with the automated variant only for Auto doors. Other nodes use the stand or
	/// sit family, then the forward curve for Forward or an unknown crouch type, or a left-to or
	/// right-to curve by crouch side for Slide and Flip. Example: a sitting node with overpass
	/// Right, crouch type Flip and crouch side Left gives "arrive_left_to_right".
	/// </summary>
	private string GetCurveName(ContractKiller.PlayerNode targetNode, ContractKiller.PlayerNodeLink.CrouchTypesEnum crouchType, ContractKiller.PlayerNodeLink.CrouchingSideEnum crouchSide)
	{	
		string COVER_CURVE = string.Empty;

		if (targetNode.IsDoorNode)
		{
			// Only Left gets the left curves; every other overpass type falls to the right-side
			// branch.
			if (targetNode.NodeOverpassType == ContractKiller.PlayerNode.OverpassType.Left) 
			{
				COVER_CURVE = ARRIVE_TO_DOOR_LEFT_CURVE;

				// Wing and any unlisted door type keep the plain door curve set above.
				switch (targetNode.TypeOfDoor)
				{
					case ContractKiller.PlayerNode.DoorType.Wing :
					{
						COVER_CURVE = ARRIVE_TO_DOOR_LEFT_CURVE;
						break;
					}

					case ContractKiller.PlayerNode.DoorType.Auto :
					{
						COVER_CURVE = ARRIVE_TO_AUTO_DOOR_LEFT_CURVE;
						break;
					}
				}
			}
			else 
			{
				COVER_CURVE = ARRIVE_TO_DOOR_RIGHT_CURVE;

				switch (targetNode.TypeOfDoor)
				{
					case ContractKiller.PlayerNode.DoorType.Wing :
					{
						COVER_CURVE = ARRIVE_TO_DOOR_RIGHT_CURVE;
						break;
					}

					case ContractKiller.PlayerNode.DoorType.Auto :
					{
						COVER_CURVE = ARRIVE_TO_AUTO_DOOR_RIGHT_CURVE;
						break;
					}
				}
			}
		}
		else
		{
			if (targetNode.IsStandingNode)
			{
				if (targetNode.NodeOverpassType != ContractKiller.PlayerNode.OverpassType.Left) 
				{
					switch (crouchType)
					{
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Forward :
						{
							COVER_CURVE = ARRIVE_STAND_FWD_R_CURVE;
							break;
						}
						
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Slide :
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Flip :
						{
							// Any crouch side other than Left counts as right.
							if (crouchSide != ContractKiller.PlayerNodeLink.CrouchingSideEnum.Left)
							{
								COVER_CURVE = ARRIVE_STAND_R_T_R_CURVE;
							}
							else
							{
								COVER_CURVE = ARRIVE_STAND_L_T_R_CURVE;
							}
							
							break;
						}
						default: COVER_CURVE = ARRIVE_STAND_FWD_R_CURVE; break;
					}
				}
				else
				{
					switch (crouchType)
					{
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Forward : 
						{
							COVER_CURVE = ARRIVE_STAND_FWD_L_CURVE; 
							break;
						}
						
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Slide :
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Flip :
						{
							if (crouchSide != ContractKiller.PlayerNodeLink.CrouchingSideEnum.Left)
							{
								COVER_CURVE = ARRIVE_STAND_R_T_L_CURVE;
							}
							else
							{
								COVER_CURVE = ARRIVE_STAND_L_T_L_CURVE;
							}
							
							break; 
						}
						default : COVER_CURVE = ARRIVE_STAND_FWD_L_CURVE; break;
					}
				}
			}
			else
			{
				if (targetNode.NodeOverpassType != ContractKiller.PlayerNode.OverpassType.Left) 
				{
					switch (crouchType)
					{
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Forward :
						{
							COVER_CURVE = ARRIVE_SIT_FWD_R_CURVE;
							break;
						}
						
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Slide :
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Flip :
						{
							if (crouchSide != ContractKiller.PlayerNodeLink.CrouchingSideEnum.Left)
							{
								COVER_CURVE = ARRIVE_SIT_R_T_R_CURVE;
							}
							else
							{
								COVER_CURVE = ARRIVE_SIT_L_T_R_CURVE;
							}
							
							break;
						}
						
						default: COVER_CURVE = ARRIVE_SIT_FWD_R_CURVE; break;
					}
				}
				else
				{
					switch (crouchType)
					{
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Forward : 
						{
							COVER_CURVE = ARRIVE_SIT_FWD_L_CURVE; 
							break;
						}
						
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Slide :
						case ContractKiller.PlayerNodeLink.CrouchTypesEnum.Flip :
						{
							if (crouchSide != ContractKiller.PlayerNodeLink.CrouchingSideEnum.Left)
							{
								COVER_CURVE = ARRIVE_SIT_R_T_L_CURVE;
							}
							else
							{
								COVER_CURVE = ARRIVE_SIT_L_T_L_CURVE;
							}
							
							break; 
						}
						default : COVER_CURVE = ARRIVE_SIT_FWD_L_CURVE; break;
					}
				}
			}
		}

		return COVER_CURVE;
	}
	
	/// <summary>
	/// Looks the name up in the cache and, on a miss, loads MATCH_TARGET_CURVE_PATH plus the name.
	/// A failed load or an asset that is not a curve gives null and is not cached. Before Init
	/// creates the cache, each call loads without caching.
	/// </summary>
	private MatchTargetCurve GetCurveByName (string curveName)
	{
		MatchTargetCurve curve = null;

		if (_curvesCache != null)
		{
			if (!_curvesCache.TryGetValue(curveName, out curve))
			{
				curve = ContractKiller.Utils.Load(MATCH_TARGET_CURVE_PATH + curveName) as MatchTargetCurve;
				if (curve != null)
				{
					_curvesCache.Add(curveName, curve);
				}
			}
		}
		else
		{
			curve = ContractKiller.Utils.Load(MATCH_TARGET_CURVE_PATH + curveName) as MatchTargetCurve;
		}
		
		return curve;
	}
	#endregion

	#region EVENTS FROM SUBSCRIPTION
	private void OnTransitionStarted(int transitionID)
	{
		// When an arrival transition starts, curve matching begins; when the door exit transition
		// starts, XZ motion switches back to animation root motion instead.
		if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
		{
			MatchTargetNode();
		}
		else if (transitionID == TAG_GO_TO_DOOR)
		{
			_rootMotion.SetXZModeAnimation();
		}
	}

	private void OnTransitionEnded(int transitionID)
	{
		if (AvailaibleTransitionsArriveStart.ContainsKey(transitionID))
		{
			_animationBeh.BaseLayerAction = 0;
		}

		// The motion transition counts as the end only after curve matching has started, so a
		// motion transition before that is ignored.
		if (TAG_CROUCH == transitionID || ((TAG_CONTINUE_RUNNING == transitionID) && arriveInProgress))
		{
			FinishArrive(true);
		}
	}
		
	/// <summary>
	/// Root motion also receives this method as its trajectory callback. Only complete = true has
	/// any effect. A repeated completion invokes nothing, because the callback was cleared, and
	/// removing handlers that are already removed does nothing for C# events.
	/// </summary>
	private void FinishArrive(bool complete)
	{
		if (complete)
		{
			if (_onFinished != null)
			{
				_onFinished();
				_onFinished = null;
			}

			_animationBeh.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
			_animationBeh.baseLayerTransitionTagEventStart -= OnTransitionStarted;
			arriveInProgress = false;
		}
	}
	#endregion

	#region ON TARGETING
	private void MatchTargetNode()
	{
		// Root motion follows the current curve toward the node's forward direction and receives
		// FinishArrive as its callback.
		_rootMotion.SetXZModeTrajectory(FinishArrive,_targetNode.NodeForward, _currentCurve);
		arriveInProgress = true;
	}
	#endregion

	#region Fields

	private CharacterActor.AnimationBehaviour _animationBeh;
	private IRootMotion _rootMotion;
	private IMotionBehaviour _motionBehaviour;
	private MatchTargetCurve _currentCurve;

	private System.Action _onFinished;
	private ContractKiller.PlayerNode _targetNode;
	/// <summary>
	/// Curves by name; Init creates the dictionary.
	/// </summary>
	private Dictionary<string, MatchTargetCurve> _curvesCache;
	#endregion
}
}
