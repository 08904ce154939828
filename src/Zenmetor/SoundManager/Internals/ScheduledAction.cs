/*
 * Calls a callback with its argument array once a delay on the update pump's clock has passed,
 * checking on each tick; a delay of zero or less calls it at once. FinalizeAction clears the
 * callback and arguments, so one Schedule fires at most once, and it unhooks from the pump.
 */
using UnityEngine;
using System;

namespace Zenmetor.SoundManager.Internals
{
	public class ScheduledAction
	{
		private float _targetTime;
		private System.Action<object []> _callback;
		private object[] _args;
		public ScheduledAction()
		{
		}

		public void Schedule(float time, System.Action<object[]> callback, object[] args) 
		{
			this._callback = callback;
			this._args = args;
			if (time > 0f) {
				this._targetTime = UpdatePump.Instance.realGameTime + time;
				this.SubscribeToUpdate();
			} else {
				this.FinalizeAction();
			}				
		}
		
		private void OnUpdate() {
			if (UpdatePump.Instance.realGameTime >= this._targetTime) {
				this.FinalizeAction();
			}
		}
		
		private void FinalizeAction() {
			if(_callback != null) 
			{
				_callback(this._args);
				_callback = null;
				_args = null;
			}
			this.UnSubscribeFromUpdate();
		}
		
		private void SubscribeToUpdate() {
			UpdatePump.Instance.updateEvent.AddHandler(this.OnUpdate);
		}
		
		private void UnSubscribeFromUpdate() {
			UpdatePump.Instance.updateEvent.RemoveHandler(this.OnUpdate);
		}
	}
}
