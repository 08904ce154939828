using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// The blob shadow under a unit: the shadow renderers under the unit are shown while the unit is
	/// in play.
	/// </summary>
	public class ShadowingBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		const string SHADOW_OBJECT_NAME = "ShadowBlob";

		public bool isShadowVisible { get; private set; }

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			SetShadowVisible(false);
		}

		public void OnUnitActivate()
		{
			SetShadowVisible(true);
		}

		void SetShadowVisible(bool visible)
		{
			isShadowVisible = visible;
			Transform shadow = ContractKiller3.Utils.FindChildTransform(actor.transform, SHADOW_OBJECT_NAME);
			if (shadow != null)
				shadow.gameObject.SetActive(visible);
		}
	}
}
