/*
 * Drives the main tutorial through a TutorialStepsList. Init creates the list, and ContinueFrom
 * seeks a saved step and starts it without reporting it. Update advances either on completion or
 * on a chapter skip, and when advancing yields no step, NoMoreStepsHandler fires. Starting a
 * non-Interim step with updateGameState records it in Env.play, shows a modal wait, and starts the
 * step only after the network operation queue flushes.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Logger = Zenmetor.ContractKiller3.TutorialSteps.Logger;
using System;


namespace Zenmetor.ContractKiller3
{
	public class TutorialSteps
	{
		public class Logger : LoggerSingleton<Logger> {
			public Logger() { SetLoggerName("Tutorial.TutorialSteps"); }
		}
		private TutorialStepsList _stepsList;
		private readonly ITutorialHUDProvider _hudProvider;
		private readonly ITutorialLocalizer _localizer;
		private TutorialStep _currentStep;

		public event Action NoMoreStepsHandler;

		public TutorialSteps(ITutorialHUDProvider hudProvider, ITutorialLocalizer localizer)
		{
			_hudProvider = hudProvider;
			_localizer = localizer;
		}
		
		public void Init()
		{			
			_stepsList = new TutorialStepsList();
		}

		public void HUDUpdated()
		{
			if (_hudProvider.hud != null)
				_stepsList.CacheLocalization(_localizer);
		}

		public void Release()
		{
			if (_currentStep != null) 
			{
				_currentStep.Cleanup();
				_currentStep = null;
			}
			_stepsList = null;
			NoMoreStepsHandler = null;
		}

		public void ContinueFrom(TutorialData.Step step)
		{
			// Seek also rewinds the list's cursor, so later Next calls continue after this step.
			_currentStep = _stepsList.Seek(step);
			StartStep(false);
		}

		public void Update()
		{
			if (_currentStep != null)
			{
				_currentStep.Update();
				if (_currentStep.Completed())
				{
					_currentStep.Finish();
					_currentStep.Cleanup();
					_currentStep = _stepsList.Next();
					TryToStartStep();
				}
				else if(_currentStep.NeedToSkipToTheNextChapter())
				{
					_currentStep.Finish();
					// NextChapter moves to the first following step whose type is not Interim.
					_currentStep = _stepsList.NextChapter();
					TryToStartStep();
				}
			}
		}
		

		public void CheatComplete_BeforePVP()
		{
            if (_currentStep != null)
                _currentStep.Finish();
			_currentStep = _stepsList.Seek(TutorialData.Step.Cheat_BeforePVP);
			StartStep(true);
		}

		public void CheatComplete_All()
		{
            if (_currentStep != null)
            {
			    _currentStep.Finish();
			    _currentStep.Cleanup();
            }
			_currentStep = _stepsList.Seek(TutorialData.Step.Cheat_All);
			StartStep(true);
		}

		public Type CurrentStepType
		{
			// Requires a current step; with none, calling GetType throws a NullReferenceException.
			get { return _currentStep.GetType(); }
		}

		private void TryToStartStep()
		{
			if(_currentStep != null)
				StartStep(true);
			else if(NoMoreStepsHandler != null)
				NoMoreStepsHandler();
		}
		
		private void StartStep(bool updateGameState)
		{
			_currentStep.SetHUDProvider(_hudProvider);
			_currentStep.Prepare();

			if (updateGameState && _currentStep.Type != TutorialData.Step.Interim)
			{
				Env.play.SetTutorialStep(_currentStep.Type);
				DialogWait.ShowModal();
				Env.netflow.FlushOperationsQueue(()=>
					{
						DialogWait.HideModal();
						// Release can clear the current step while the flush is pending, hence the
						// null check.
						if(_currentStep!=null)
						_currentStep.Start();
					}
								                 );
			}
			else
				_currentStep.Start();
		}
	}
}
