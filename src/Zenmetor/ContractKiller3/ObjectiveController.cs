/*
 * Owns the mission's Objective and the ordered queue of final sequences that it fills. Awake adds
 * the Objective subclass matching the mission's objective type to this GameObject and initialises
 * it with the mission reference. The Objective then resets the queue and appends sequences here,
 * and FinalSequence exposes the head of the queue. A finished final sequence is turned into
 * GameplayFinished, and helpers show the start HUD message and tell victory results apart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

using Zenmetor.Localization;
using Zenmetor.Messages;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveController : MonoBehaviour,
		Message.ISubscriber,
        MessageFinalSequence.ISubscriber
	{
		public FinalSequence FinalSequence
		{
			get
			{
                // Null both before the first reset or add and when the queue is empty.
                return FinalSequences == null || FinalSequences.Count <= 0 ? null : FinalSequences[0];
			}
		}

        public List<FinalSequence> FinalSequences { get; private set; }

		public Objective Objective { get; private set; }

		void Awake()
		{
			SubscribeToEvents();

			// The Objective component is added to this same GameObject and then given the mission
			// reference.
			Objective = CreateObjective(PrototypeGame.Mission.Ref.objective);
			Objective.Init(PrototypeGame.Mission.Ref);
		}

		void OnDestroy()
		{
			UnsubscribeFromEvents();
		}

		Objective CreateObjective(ObjectiveType type)
		{
			// attach objective as component to the game object
			switch (type)
			{
				case ObjectiveType.KillAll:
				case ObjectiveType.KillBossThenMinions:
					return gameObject.AddComponent<ObjectiveKillAll>();
				case ObjectiveType.KillBoss:
				case ObjectiveType.KillMinionsThenBoss:
					return gameObject.AddComponent<ObjectiveKillBoss>();
				case ObjectiveType.KillBossOnly:
					return gameObject.AddComponent<ObjectiveKillBossOnly>();
				case ObjectiveType.KillBossWithHeadshot:
					return gameObject.AddComponent<ObjectiveKillBossWithHeadshot>();
				case ObjectiveType.PlantBomb:
					return gameObject.AddComponent<ObjectivePlantBomb>();
				case ObjectiveType.DestroyObject:
					return gameObject.AddComponent<ObjectiveDestroyObject>();
				case ObjectiveType.StealthSneak:
					return gameObject.AddComponent<ObjectiveStealthSneak>();
				default:
					return gameObject.AddComponent<ObjectiveKillAll>();
			}
		}

		#region Messaging

		void SubscribeToEvents()
		{
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		}

		void UnsubscribeFromEvents()
		{
			// Unsubscribes from every message, not only MessageFinalSequence.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnFinalSequence(MessageFinalSequence.Type type)
		{
			// Other final sequence message types are ignored here.
			if (type == MessageFinalSequence.Type.Finished)
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayFinished);
			}
		}
		#endregion

		public void ResetFinalSequence()
		{
			if (FinalSequences != null)
            {
				// The old list is cleared as well as replaced, so any caller still holding it sees
				// it empty.
				FinalSequences.Clear();
            }
            FinalSequences = new List<FinalSequence>();
		}

		public void AddFinalSequence(FinalSequence sequence)
		{
			if (FinalSequences == null)
            {
				ResetFinalSequence();
            }
            
			// The same instance is queued at most once, since Objective hands out cached sequence
			// objects.
			if (FinalSequences != null && !FinalSequences.Contains(sequence))
			{
				FinalSequences.Add(sequence);
			}
		}

		public void ShowObjectiveTitleMessage()
		{
			if ( PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge || PrototypeGame.Mission.IsClanWarDuel)
			{
				return; // no need to show any intro message for PVP (no objective)
			}

			if (TutorialProps.SkipMissionObjectiveAtStart)
			{
				return; // don't show intro message in tutorial
			}

			GUIMessage.Message message = new GUIMessage.Message();

            // Endless missions use one fixed message whatever the objective type.
            if (PrototypeGame.Mission.IsEndless)
            {
                message.message = LocalizationHelper.ToLocalizedStringEndlessModeMessage();
            }
            else
            {
                MissionRef missionRef = PrototypeGame.Mission.Ref;

                switch (missionRef.objective)
                {
                    case ObjectiveType.DestroyObject:
                        {
                            // The parameter may start with '$', which is stripped before parsing:
                            // "$5" and "5" both format as 5, an empty value as 0, and non-numeric
                            // text makes int.Parse throw a FormatException.
                            string progress = missionRef.objective_parameter;

                            bool isLocalized = !string.IsNullOrEmpty(progress) && progress[0] == '$';

                            if (isLocalized)
                            {
                                progress = progress.Substring(1);
                            }

                            string returnedMessage = string.Format(
                                LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective),
                                !string.IsNullOrEmpty(progress) ? int.Parse(progress) : 0
                                );

                            message.message = returnedMessage;
                        }
                        break;
                    case ObjectiveType.KillBoss:
                    case ObjectiveType.KillBossOnly:
                    case ObjectiveType.KillMinionsThenBoss:
                    case ObjectiveType.KillBossThenMinions:
                    case ObjectiveType.KillBossWithHeadshot:
                        {
                            // Boss objectives insert the localized boss name into the start
                            // message.
                            message.message = string.Format(
                            LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective),
                            Zenmetor.Localization.Strings.GetString(missionRef.lid_boss_name));
                        }
                        break;
                    default:
                        message.message = LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective);
                        break;
                }
            }
			
			// Display time comes from the reference data, and isActual always returns true.
			message.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_start_message_lifetime");
			message.priority = 1;
			
			message.isActual = () =>
			{				
                return true;
            };

            GameMessenger.Get<MessageShowHUDMessage>().Send(message);
		}

		public static bool IsVictory(ObjectiveResult result)
		{
			// Only these results count as a win; None, Forfeit, PlayerDied, TimerExpired and any
			// other value return false.
			switch (result)
			{
				case ObjectiveResult.BossKilled:
				case ObjectiveResult.AllEnemiesKilled:
				case ObjectiveResult.LastNodeReached:
				case ObjectiveResult.AllBombsPlanted:
				case ObjectiveResult.AllObjectsDestroyed:
				case ObjectiveResult.ObjectsDestroyedWithTotalPrice:
                case ObjectiveResult.CheatWin:
					return true;

				default:
					return false;
			}
		}
	}
}
