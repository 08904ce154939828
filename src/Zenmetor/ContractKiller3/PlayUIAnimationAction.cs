/*
 * Plays a UI animation as a game action: it finishes when the animation raises onFinish, drops
 * that subscription in Release, and stops the animation on Terminate.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayUIAnimationAction:GameAction
	{
		private readonly Zenmetor.UIAnimation.UIAnimation _anim;

		public PlayUIAnimationAction(Zenmetor.UIAnimation.UIAnimation animation)
		{
			_anim = animation;
		}

		public override void Start()
		{
			base.Start();
			_anim.Play();
			_anim.onFinish += Finish;
		}

		protected override void Release()
		{
			base.Release();
			_anim.onFinish -= Finish;
		}

		protected override void Finish()
		{
			base.Finish();
		}

		public override void Terminate()
		{
			base.Terminate();
			_anim.Stop();
		}
	}
}
