using System;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Message = Zenmetor.ContractKiller3.Message;

namespace Services
{
	/// <summary>
	/// Runs the main tutorial: continues its steps from the step saved in the game state and
	/// serves them the tutorial HUD of the screen or level shown now. When the last step is done
	/// the tutorial is over: Env.tutorial is cleared and the service stays idle.
	/// </summary>
	public class Tutorial : Service,
		Message.ISubscriber,
		TutorialHUDStartedMessage.ISubscriber,
		TutorialHUDDestroyedMessage.ISubscriber,
		ITutorialHUDProvider,
		ITutorialLocalizer
	{
		private TutorialHUD _thud;
		private TutorialSteps _steps;

		/// <summary>
		/// The HUD of the screen or level shown now: a screen's comes with TutorialHUDStartedMessage when
		/// the screen opens; the level's, which nothing starts, is looked for in its scene.
		/// </summary>
		public TutorialHUD hud
		{
			get
			{
				if (_thud == null)
					_thud = UnityEngine.Object.FindObjectOfType<TutorialHUD>();
				return _thud;
			}
		}

		/// <summary>
		/// The type of the step that runs now; null when no step runs.
		/// </summary>
		public Type CurrentStepType
		{
			get { return _steps != null ? _steps.CurrentStepType : null; }
		}

		public override void StartUp()
		{
			base.StartUp();

			GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);

			StartSteps();
		}

		public override void Update()
		{
			base.Update();

			if (_steps != null)
				_steps.Update();
		}

		public override void ShutDown()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);

			ReleaseSteps();
			_thud = null;

			// A soft restart makes the services anew, and a game state that has completed the
			// tutorial starts none: this one must not go on counting as in progress.
			if (Env.tutorial == this)
				Env.tutorial = null;

			base.ShutDown();
		}

		/// <summary>
		/// Drops the running steps and continues from the step saved now, after a cheat replaced
		/// the game state.
		/// </summary>
		public void Restart()
		{
			ReleaseSteps();
			StartSteps();
		}

		#region ITutorialLocalizer
		public string Localize(string id)
		{
			return Strings.GetString(id);
		}
		#endregion

		#region ISubscriber
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			_thud = thud;
			if (_steps != null)
				_steps.HUDUpdated();
		}

		public void OnTutorialHUDDestroyed()
		{
			_thud = null;
		}
		#endregion

		private void StartSteps()
		{
			_steps = new TutorialSteps(this, this);
			_steps.Init();
			_steps.NoMoreStepsHandler += OnNoMoreSteps;
			_steps.HUDUpdated();
			_steps.ContinueFrom(Env.play.rules.gameState.TutorialData.GetCurrentStep());
		}

		private void ReleaseSteps()
		{
			if (_steps != null)
			{
				_steps.Release();
				_steps = null;
			}
		}

		private void OnNoMoreSteps()
		{
			ReleaseSteps();

			if (Env.tutorial == this)
				Env.tutorial = null;

			// The locks of the bottom board depend on the tutorial.
			if (ScreensManager.Instance != null && ScreensManager.Instance.BottomBoard != null)
				ScreensManager.Instance.BottomBoard.UpdateLocks();
		}
	}
}
