/*
 * Binds the settings toggles and the sensitivity slider to a GameSettingsData. Init fills the
 * controls from the stored settings and hooks each one's onChange to OnChanged. OnChanged rebuilds
 * a whole settings record from the controls and saves it through Env.play only when something
 * differs. A control left unassigned is skipped in Init, and its stored value is carried over in
 * OnChanged.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The settings controls (pause dialog, settings screen): music, sounds, notifications and
	/// bragging toggles and the aiming sensitivity slider, whose steps are the sensitivity levels.
	/// A change is applied and saved at once.
	/// </summary>
	public class SettingsSelectors : MonoBehaviour
	{
		public UIToggle Music;
		public UIToggle Sounds;
		public UIToggle Notifications;
		public UIToggle Bragging;
		public UISlider Sensitivity;

		private GameSettingsData _settings;
		private bool _initializing;

		public void Init(GameSettingsData settings)
		{
			_settings = settings;

			// While this flag is set, OnChanged returns early, so filling the controls here saves
			// nothing.
			_initializing = true;
			SetToggle(Music, settings.MusicEnabled);
			SetToggle(Sounds, settings.SoundsEnabled);
			SetToggle(Notifications, settings.NotificationsEnabled);
			SetToggle(Bragging, settings.BraggingEnabled);
			if (Sensitivity != null)
			{
				// At least two steps, so steps - 1 is never zero. With 5 steps, level 3 maps to 3
				// / 4 = 0.75, and any level above 4 is clamped to 1.
				int steps = Mathf.Max(2, Sensitivity.numberOfSteps);
				Sensitivity.value = Mathf.Clamp01((float)settings.SensivityLevel / (steps - 1));
				EventDelegate.Set(Sensitivity.onChange, OnChanged);
			}
			_initializing = false;
		}

		private void SetToggle(UIToggle toggle, bool value)
		{
			if (toggle != null)
			{
				toggle.value = value;
				EventDelegate.Set(toggle.onChange, OnChanged);
			}
		}

		private void OnChanged()
		{
			if (_initializing || _settings == null)
			{
				return;
			}

			// A fresh record is built rather than the stored one being edited, so the comparison
			// below still sees the old values.
			GameSettingsData data = new GameSettingsData();
			data.MusicEnabled = Music != null ? Music.value : _settings.MusicEnabled;
			data.SoundsEnabled = Sounds != null ? Sounds.value : _settings.SoundsEnabled;
			data.NotificationsEnabled = Notifications != null ? Notifications.value : _settings.NotificationsEnabled;
			data.BraggingEnabled = Bragging != null ? Bragging.value : _settings.BraggingEnabled;
			data.SensivityLevel = _settings.SensivityLevel;
			if (Sensitivity != null)
			{
				int steps = Mathf.Max(2, Sensitivity.numberOfSteps);
				// This is the inverse of Init's mapping. With 5 steps, a value of 0.75 gives 0.75
				// * 4 = 3, so level 3.
				data.SensivityLevel = Mathf.RoundToInt(Sensitivity.value * (steps - 1));
			}

			// Only a real difference is saved, so repeated onChange calls with the same values do
			// nothing.
			bool changed = data.MusicEnabled != _settings.MusicEnabled
				|| data.SoundsEnabled != _settings.SoundsEnabled
				|| data.NotificationsEnabled != _settings.NotificationsEnabled
				|| data.BraggingEnabled != _settings.BraggingEnabled
				|| data.SensivityLevel != _settings.SensivityLevel;
			if (changed)
			{
				Env.play.SetGameSettings(data);
			}
		}
	}
}
