/*
 * Springs a selection marker toward the chosen mission plate, grows it with distance and shrinks
 * it on arrival. It also stretches four edge lines from the marker to the map edges, using the
 * extents CampaignMap supplies each frame.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class CampaignSelection : MonoBehaviourExt
	{
		public UISprite Left;
		public UISprite Right;
		public UISprite Top;
		public UISprite Bottom;

		public UISprite Circle0;
		public UISprite Circle1;
		public UISprite Circle2;

		public float Damping = 10f;

		MissionNodePlate _targetPlate;
		Vector3 _targetPos;
		float _targetScale = 1f;
		public bool IsTargetSelected { get; private set; }

		bool _fullMode = true;

		public void SetLinesSizes(Vector2 sizes)
		{
			if(Left != null)
			{
				// Each line spans from the marker to one edge: width 2000 with the marker at x 300
				// gives Left 1300 and Right 700.
				Left.width = Mathf.CeilToInt(sizes.x/2f + transform.localPosition.x);
				Right.width = Mathf.CeilToInt(sizes.x/2f - transform.localPosition.x);
				Top.width = Mathf.CeilToInt(sizes.y/2f - transform.localPosition.y);
				Bottom.width = Mathf.CeilToInt(sizes.y/2f + transform.localPosition.y);
			}
		}

		public void SetTarget(MissionNodePlate plate)
		{
			IsTargetSelected = false;
			_targetPlate = plate;
			// A missing or hidden plate parks the target far off, so IsTargetSelected stays false.
			_targetPos = _targetPlate != null && _targetPlate.IsShown ? _targetPlate.transform.localPosition : new Vector3(10000, 10000, 0f);
		}

		public void ToggleFullMode(bool enable)
		{
			if (_fullMode == enable)
			{
				return;
			}
			_fullMode = enable;
		
			NGUITools.AddMissingComponent<UIAnimationAlpha>(Circle1.gameObject).Setup(Circle1.alpha, (!enable) ? 0 : 1, 0f, 0.5f, Interpolators.EasingType.Linear).Play();
			NGUITools.AddMissingComponent<UIAnimationAlpha>(Circle2.gameObject).Setup(Circle1.alpha, (!enable) ? 0 : 1, 0f, 0.5f, Interpolators.EasingType.Linear).Play();
		}

		public void SetTargetScale(float scale)
		{
			_targetScale = scale;
		}

		void Awake()
		{
			SetTarget(null);
		}

		void Update()
		{
			Vector3 pos = transform.localPosition;
			
			float dist = Vector3.Distance(pos, _targetPos);
			
			// Coming within one unit counts as arrival, which stops both the distance scaling and
			// the spring movement.
			IsTargetSelected = dist < 1f;
			if(!IsTargetSelected)
			{
				// Scale rises with distance and is capped: 500 away gives 1.4, and 1000 or more
				// gives 1.8.
				SetTargetScale( Mathf.Lerp(1f, 1.8f, dist/(1f*1000)) );
			}
			
			if(!IsTargetSelected)
			{
				transform.localPosition = NGUIMath.SpringLerp(pos, _targetPos, Damping, RealTime.deltaTime);
			}

			transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(_targetScale, _targetScale, _targetScale), RealTime.deltaTime * 10f);
		}
	}
}
