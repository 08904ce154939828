/*
 * Runs the support drone tutorial as a service. Every Update first polls a
 * SupportDroneTutorialStartCondition. Once that condition succeeds, it is destroyed and a
 * SupportDroneTutorialSteps sequence is created and driven each frame until it reports Completed,
 * after which Env.UpdateSupportDroneTutorialService is called. Started and destroyed messages keep
 * the TutorialHUD reference current, and a scene search serves as fallback when steps start. The
 * inventory drone state is captured before the steps begin, so RestoreDroneState can reapply it.
 * StartUp must run before Update because it creates the condition object, and ShutDown tears down
 * whichever phase is active.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Message = Zenmetor.ContractKiller3.Message;
using Logger = Services.SupportDroneTutorial.Logger;
using UnityEngine;
using Utils = Zenmetor.ContractKiller3.Utils;

namespace Services
{
	public class SupportDroneTutorial : Service,
		Message.ISubscriber,
		TutorialHUDDestroyedMessage.ISubscriber,
		TutorialHUDStartedMessage.ISubscriber,
		ITutorialHUDProvider
	{
		public class Logger : LoggerSingleton<Logger> { public Logger() { SetLoggerName("Tutorial.SupportDroneTutorial"); } }

		private TutorialHUD _thud = null;

		private SupportDroneTutorialStartCondition _startCondition;

		private SupportDroneTutorialSteps _steps;

		/// <summary>
		/// Snapshot taken in Start; until then RestoreDroneState applies the field's default value.
		/// </summary>
		private InventoryData.DroneState _droneStateBeforeTutorial;

		/// <summary>
		/// True from Start until the steps complete or the service shuts down.
		/// </summary>
		public bool Executing { get { return _steps != null; } }

		public void RestoreDroneState()
		{
			Env.play.rules.gameState.Inventory.ApplyDroneState(_droneStateBeforeTutorial);
		}

		public override void StartUp()
		{
			base.StartUp();

			Subscribe();

			_startCondition = new SupportDroneTutorialStartCondition();
			_startCondition.Init();
		}

		public override void ShutDown()
		{
			Unsubscribe();

			DestroyStartCondition();
			DestroySteps();
			OnTutorialHUDDestroyed();

			base.ShutDown();

			// Weird Unity: we don't have any mono behaviours now but Update() may be still called few frames after
			if (ScreensManager.Instance != null && ScreensManager.Instance.BottomBoard != null)
				ScreensManager.Instance.BottomBoard.UpdateLocks();
		}

		public override void Update()
		{
			base.Update();

			// The condition runs before the steps, so on the frame it succeeds the newly created
			// steps get their first Update at once.
			CheckStartCondition();
			UpdateSteps();
		}

		public TutorialHUD hud { get { return _thud; } }

		private void CheckStartCondition()
		{
			if (_startCondition != null)
			{
				_startCondition.Update();
				if (_startCondition.Succeed)
				{
					DestroyStartCondition();
					Start();
				}
			}
		}

		private void UpdateSteps()
		{
			if (_steps != null)
			{
				_steps.Update();
				if (_steps.Completed)
				{
					DestroySteps();
					OnAllStepsCompleted();
				}
			}
		}

		private void Start()
		{
			Env.gameAnalytics.ECO__SUPPORT_DRONE_ITEM_SOURCE();

			// Covers a HUD that announced itself before this service subscribed, so no started
			// message reached it.
			if (_thud == null)
				_thud = UnityEngine.Object.FindObjectOfType<TutorialHUD>();
			
			_droneStateBeforeTutorial = Env.play.rules.gameState.Inventory.GetDroneState();
			_steps = new SupportDroneTutorialSteps(this);
			_steps.Start();
		}

		private void OnAllStepsCompleted()
		{
			Env.UpdateSupportDroneTutorialService();
		}

		private void DestroyStartCondition()
		{
			if(_startCondition != null)
			{
				_startCondition.Destroy();
				_startCondition = null;
			}
		}

		private void DestroySteps()
		{
			if(_steps != null)
			{
				_steps.Destroy();
				_steps = null;
			}
		}


		private void Subscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);
		}

		private void Unsubscribe()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
		}

		#region ISubscriber
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;
		}
		#endregion

		#region ISubscriber
		public void OnTutorialHUDDestroyed()
		{
			_thud = null;
		}
		#endregion
	}
}
