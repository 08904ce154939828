/*
 * Juggernaut war behaviour that walks the unit from node to node while firing in timed bursts.
 * Activate sends the unit to the nearest EnemyPathNode with a shooting motion whose callbacks
 * record the current model. The first arrival starts FiringCoroutine, which toggles _isFiring
 * between random shooting and idle phases. MakeShotCoroutine reads that flag to fire shots and to
 * play the spin-up, loop and wind-down sounds. Every arrival also starts NodeProcessingCoroutine,
 * which picks the next node, and Deactivate releases the sounds and stops the coroutines on
 * me.runner.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenmetor.ContractKiller3.AI.Humanoid;
using System.Collections.Generic;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.Utility;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	public class WarStateJG : BaseSubstate, IStateImplementation
	{

		string _debugStatus = "";
		bool _shootingHasStarted = false;
        ISoundEffectInstance _soundStart;
		ISoundEffectInstance _soundEnd;
		ISoundEffectInstance _soundLoop;
		bool _isFiring = false;
		static float SPINUP_TIME = 1.0f;
		/// <summary>
		/// Holds whichever model the last callback passed, motion-shooting or standing shooting,
		/// which is why StartFiring and StopFiring test its type.
		/// </summary>
		object _currentModel = null;
		bool _isSpinning = false;
		public WarStateJG(IAIControllable me) : base(me)
		{ }

		public void Activate()
		{
			_soundStart = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_start");
			_soundEnd = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_end");
			_soundLoop = SoundManager.SoundManager.Instance.GetEffectInstance("e_minigun_loop");
			Vector3 pos = me.model.position;
			// Sorted by distance so nodes[0] is the closest. With no candidates, the unit raises
			// UndefinedSituationEncountered, the event the top machine's war-to-undefined
			// transition listens for.
			List<UnitNode> nodes = me.nodes.GetAllNodes().FindAll(n => n is EnemyPathNode);
			nodes.Sort((a,b) =>(int)Mathf.Sign(Vector3.Distance(pos, a.transform.position) - Vector3.Distance(pos, b.transform.position)));
			if (nodes.Count > 0)
			{
				UnitNode n = nodes[0];

				me.placingBehaviour.PlaceOnNode(n);
				var trajectory = new[]{me.model.position,n.transform.position};
				trajectory = me.navigation.CalculatePath(trajectory, true);
				me.model.ToMotionShooting(trajectory, me.protagonistTargeter, OnMotionShootingStarted, OnNodeReached);
				_debugStatus = "intial motion requested";
			}
			else
			{
				me.messaging.TriggerEvent(BaseEvent<UndefinedSituationEncountered>.Instance);
				_debugStatus = "undefined reported";
			}
		}

		public void OnMotionShootingStarted(IHumanoidMotionShootingModel model)
		{
			_debugStatus = "OnMotionShootingStarted";
			_currentModel = model;
			// When a new motion starts during a burst, firing is restarted on the new model so the
			// burst carries on across the move.
			if (_isFiring)
				StartFiring();
		}

		public void OnNodeReached(IHumanoidShootingModel model)
		{
			_debugStatus = "OnNodeReached";
            _currentModel = model;
            // The flag keeps later arrivals from starting a second firing loop.
            if (!_shootingHasStarted)
            {
                _shootingHasStarted = true;
                me.runner.StartCoroutine(FiringCoroutine());
            }
            else if (_isFiring)
                StartFiring();

			me.runner.StartCoroutine(NodeProcessingCoroutine(model));
		}
        
        IEnumerator FiringCoroutine()
        {
           
            me.runner.StartCoroutine(MakeShotCoroutine());    
            while (_currentModel == null)
                yield return null;
            while (true)
            {
                _isFiring = true;
                StartFiring();
                float shooting_time = UnityEngine.Random.Range(me.settings.jg_shooting_phase_min_time, me.settings.jg_shooting_phase_max_time);
                yield return new WaitForSeconds(shooting_time);
                _isFiring = false;
                StopFiring();
                float idle_time = UnityEngine.Random.Range(me.settings.jg_idle_phase_min_time, me.settings.jg_idle_phase_max_time);
                yield return new WaitForSeconds(idle_time);
            }
        }

	
        IEnumerator MakeShotCoroutine()
		{
			// True means the next firing tick must first play the spin-up sound and wait
			// SPINUP_TIME before the first shot.
			bool _isStarting = true;

		
			while (true)
			{

				if (_isFiring)
				{
					if(_isStarting)
					{
						_soundStart.position = me.model.position;
						_soundStart.Play();
						yield return new WaitForSeconds(SPINUP_TIME);
						_soundStart.Stop();
						_soundLoop.position = me.model.position;
						_soundLoop.Play();
						_isSpinning = true;
						_isStarting = false;
					}
					_soundLoop.position = me.model.position;
					me.weapon.MakeShotToTarget(me.protagonistTargeter(), 1.0f);
				}
					
				// Ticks at the weapon's shot interval. After each wait, if a burst has ended, the
				// loop sound is swapped for the wind-down sound, and the next burst spins up
				// again.
				yield return new WaitForSeconds(me.weapon.shotInterval);

				if(!_isFiring && !_isStarting)
				{
					_soundLoop.Stop();
					_isSpinning = false;
					_soundEnd.position = me.model.position;
					_soundEnd.Play();
					_isStarting = true;
				}

			}

		}

        public void StartFiring()
        {
            if (_currentModel is IHumanoidMotionShootingModel)
                (_currentModel as IHumanoidMotionShootingModel).StartFiring(0.2f, null);
            if (_currentModel is IHumanoidShootingModel)
                (_currentModel as IHumanoidShootingModel).StartFiring(0.2f, null);
        }
        public void StopFiring()
        {
            if (_currentModel is IHumanoidMotionShootingModel)
                (_currentModel as IHumanoidMotionShootingModel).StartIdle();
            if (_currentModel is IHumanoidShootingModel)
                (_currentModel as IHumanoidShootingModel).StartIdle();
        }

        IEnumerator NodeProcessingCoroutine(IHumanoidShootingModel model)
        {
            _debugStatus = "NodeProcessingCoroutine started";
            yield return new WaitForSeconds(3f);

            UnitNode playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode;
            int playersFrontline = (playerNode != null)? playerNode.Frontline: -1;

            // Keeps only links whose node is at or beyond the player's frontline; -1 is used when
            // the player has no target node. With a player frontline of 2, links to frontline 1
            // nodes are dropped, while nodes at 2 or 3 stay.
            List<UnitNodeLink> lnks = me.placingBehaviour.CurrentNode.Links.FindAll(l => l.LinkedNode.Frontline >= playersFrontline);
            if (lnks.Count > 0)
            {
                _debugStatus = "next movement requested";
                // Random.Range with int bounds excludes the upper bound, so the index always falls
                // inside lnks.
                UnitNodeLink link = lnks[UnityEngine.Random.Range(0, lnks.Count)];
                UnitNode node = link.LinkedNode;
                me.placingBehaviour.PlaceOnNode(node);
                var trajectory = new[] { me.model.position, node.transform.position };

                me.model.ToMotionShooting(trajectory, me.protagonistTargeter, OnMotionShootingStarted, OnNodeReached);
            }
            else
            {
                _debugStatus = "newere to go";
                // With nowhere to go, the unit treats its node as reached again. That restarts
                // this coroutine, which retries after another three seconds.
                OnNodeReached(model);
                
            }
		}

		public void Deactivate()
		{
			if(_soundStart != null)
			{
				_soundStart.Stop();
				_soundStart.Dispose();
			}
			if(_soundLoop != null)
			{
				_soundLoop.Stop();
				_soundLoop.Dispose();
			}
			// The wind-down sound plays only if the minigun was spinning when the state was left.
			if(_isSpinning)
			{
				_soundEnd.Play();
			}
			_soundEnd.Dispose();
			me.runner.StopAllCoroutines();
		}

		public override string DebugInfo
		{
			// Shows **** while a burst is active; otherwise it shows the last status text.
			get
			{ return _isFiring?  "****":  string.Empty + _debugStatus; }
		}
	}

}
