using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.GameplayUtils;

namespace Services
{
	/// <summary>
	/// The hints a mission shows when their situation first comes up (ContextualTutorialStep). The
	/// hints not shown yet watch from the start to the end of each mission outside the main
	/// tutorial, whose scripted missions teach on their own; one hint is on at a time.
	/// </summary>
	public class ContextualTutorial : Service
	{
		private readonly List<ContextualTutorialStep> _tutorials = new List<ContextualTutorialStep>();
		private ContextualTutorialStep _activeTutorial;

		public override void ShutDown()
		{
			FinishMission();
			base.ShutDown();
		}

		public void StartMission()
		{
			FinishMission();

			if (TutorialProps.InProgress)
				return;

			TryToBegin(new ContextualTutorialStep_Medkit());
			TryToBegin(new ContextualTutorialStep_Grenade());
		}

		public void FinishMission()
		{
			foreach (ContextualTutorialStep tutorial in _tutorials)
				tutorial.End();
			_tutorials.Clear();
			_activeTutorial = null;
		}

		/// <summary>
		/// The hint on now, or null.
		/// </summary>
		public ContextualTutorialStep GetActiveTutorial()
		{
			return _activeTutorial;
		}

		public bool TryToActivate(ContextualTutorialStep tutorial)
		{
			if (_activeTutorial != null)
				return false;

			_activeTutorial = tutorial;
			return true;
		}

		public void OnTutorialCompleted(ContextualTutorialStep tutorial)
		{
			_tutorials.Remove(tutorial);
			if (_activeTutorial == tutorial)
				_activeTutorial = null;
		}

		private void TryToBegin(ContextualTutorialStep tutorial)
		{
			if (tutorial.WasShown)
				return;

			_tutorials.Add(tutorial);
			tutorial.Begin(this);
		}
	}
}
