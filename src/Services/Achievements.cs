/*
 * Queues achievement events during play and turns them into saved progress and progress reports on
 * Flush. Process queues an event unless it is a boss kill with no matching achievement. Flush
 * merges each countable type into a single count, stores each event in the model, and reports
 * progress for every matching AchievementRef to both the sender and Android game services. StartUp
 * selects the PlayerPrefs model and the editor sender and then authenticates; a successful
 * authentication re-reports every achievement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class Achievements : Service
	{
		public class Logger : LoggerSingleton<Logger>
		{
			#region ILogger implementation

			public Logger()
			{
				SetLoggerName("Achievements.Achievements");
			}

			#endregion
		}

		private IAchievementsModel _model;
		private IAchievementsSender _sender;
		
		private class AchievementEvent
		{
			public AchievementType _type;
			public string _data;

			public AchievementEvent(AchievementType type, string data)
			{
				_type = type;
				_data = data;
			}
		}

		/// <summary>
		/// Events wait here between Process and Flush; nothing reaches the model before Flush.
		/// </summary>
		private List<AchievementEvent> _storedEvents = new List<AchievementEvent>();
		
		#region public
		
		public void Process(AchievementType type)
		{
			Process(type, null);
		}

		public void Process(AchievementType type, string data)
		{
			StoreEvent(type, data);
		}

		public void Flush()
		{
			MergeFlushAndClearEvents();
		}

		public void Reset()
		{
			ResetAll();
		}

		public void ShowAchievements()
		{
			ShowAchievementsWindow();
		}

		#endregion // public
		
		#region Service implementation

		public override void StartUp()
		{
			base.StartUp();

			_model  =  new AchievementsModel_PlayerPrefs();

			_sender = new AchievementsSender_Editor();
			// No callbacks are passed here, but a successful sign-in still runs
			// ProcessAllAchievements through the wrapper below.
			Authenticate(null, null);
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}

		public override void Update()
		{
			base.Update();
		}
		
		#endregion Service implementation
		
		#region private Achievements logic

		private bool IsAuthenticated
		{
			get { return _sender.IsAuthenticated; }
		}

		private void Authenticate(Action onSuccess, Action onFail)
		{
			// Re-sending all progress after sign-in pushes out progress that was gathered while
			// signed out.
			_sender.Authenticate( ()=>
			                   { 
									ProcessAllAchievements(); 
									if (onSuccess != null)
									{									
				   							onSuccess();
									}
								},
								onFail);
		}

		private void StoreEvent(AchievementType type, string data)
		{
			if (!NeedToSkipAchievement(type, data))
			{
				_storedEvents.Add(new AchievementEvent(type, data));
			}
		}

		private void MergeFlushAndClearEvents()
		{
			FlushEvents( MergeStoredEvents() );
			ClearStoredEvents();
		}

		/// <summary>
		/// Each countable type collapses into one event, placed at its first occurrence, whose data
		/// is the number of queued events of that type. Other events pass through in order with
		/// their own data. For example, with A countable, the queue A, B, A becomes A "2", B.
		/// </summary>
		private IEnumerable<AchievementEvent> MergeStoredEvents()
		{
			List<AchievementEvent> resultEvents = new List<AchievementEvent>();

			foreach (AchievementEvent storedEvent in _storedEvents)
			{
				var storedEventProp = AchievementRef.GetAchievementPropByType(storedEvent._type);
				if (storedEventProp == AchievementProp.Countable)
				{
					// Find existing event in result        
					if (resultEvents.Find(v => v._type == storedEvent._type) == null)
					{
						// Counts every queued event of this type; their individual data strings
						// are not carried into the merged event.
						int count = _storedEvents.FindAll((v) => v._type == storedEvent._type).Count;
						resultEvents.Add(new AchievementEvent(storedEvent._type, count.ToString()));
					}
				}
				else
				{
					resultEvents.Add(storedEvent);
				}
			}

			return resultEvents;
		}

		private void ClearStoredEvents()
		{
			_storedEvents.Clear();
		}

		private void FlushEvents(IEnumerable<AchievementEvent> achievementEvents)
		{
			foreach (AchievementEvent achievementEvent in achievementEvents)
			{
				ProcessAchievementType(achievementEvent._type, achievementEvent._data);
			}
		}

		private void ResetAll()
		{
			_model.Reset();
			_sender.Reset();
		}

		private bool NeedToSkipAchievement(AchievementType type, string data)
		{
			bool bNeedToSkip = false;
			
			switch( type )
			{
				// A boss kill is skipped when no KillBoss AchievementRef has a parameter equal to
				// the data, so kills of bosses without an achievement are never queued.
				case AchievementType.KillBoss:
					var kBossArchievments = Env.play.reference.GetAll<AchievementRef>().FindAll( (achievement) => 
					{ 
						return achievement.type == type; 
					} );
					bNeedToSkip = (kBossArchievments.Find((achievement) =>
					                                      		{ 
						return achievement.parameter == data; 
					})) == null;
					break;
				default:
                    break;
			} ;
			
			return bNeedToSkip;
		}

		private void ProcessAllAchievements()
		{
			List<AchievementRef> achievements = Env.play.reference.GetAll<AchievementRef>();
            foreach (AchievementRef achievement in achievements)
            {
				SendAchievementProgress(achievement);
            }
	}

		private void ProcessAchievementType(AchievementType type, string data)
		{
			// The model is updated first, so the progress read back below already includes this
			// event.
			_model.Store(type, data);

			List<AchievementRef> achievements = Env.play.reference.GetAll<AchievementRef>()
				                                                  .FindAll((achievement) => { 	return achievement.type == type; });
			foreach (AchievementRef achievement in achievements)
			{
		    	SendAchievementProgress(achievement);
		    }
		}

		private void SendAchievementProgress(AchievementRef achievementRef)
		{
			var achievement = _model.GetProgress(achievementRef.type);
			if (achievement != null)
			{
				// Progress is capped at 100 before it is reported.
				var progress = Mathf.Min(achievement.GetPercentage(achievementRef.parameter), 100);

				SendAchievementProgress(achievementRef, progress);
			}
		}

		private void SendAchievementProgress(AchievementRef achievementRef, float percentage)
		{
			_sender.ReportProgress(achievementRef, percentage);
			// The same percentage goes to both the platform sender and Android game services,
			// whatever the sender's sign-in state.
			ASocial_Wrapper.Instance.AndroidGameServices.UpdateAchievementProgress(achievementRef.lid, percentage);
		}

		public void UpdateAllAchievements()
		{
			ProcessAllAchievements();
		}
				
		/// <summary>
		/// If already signed in, the UI opens directly. Otherwise sign-in is attempted first, and a
		/// failure shows a hint dialog instead.
		/// </summary>
		private void ShowAchievementsWindow()
		{
			if (IsAuthenticated)
			{
				_sender.Show();
				return;
			}

			Authenticate(() => 
			             { 
								_sender.Show();

							}, 
			             ShowErrorDialog);
		}

		private void ShowErrorDialog()
		{
			StoryDialog.Create("LID_GC_HINT_TITLE", "LID_GC_HINT_TEXT");
		}
		
		#endregion // Achievements logic
	}
}
