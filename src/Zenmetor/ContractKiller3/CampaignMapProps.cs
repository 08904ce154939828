/*
 * Holds the per-map sizes CampaignMap reads to scale the prefab, size the drag collider and fit
 * the background.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CampaignMapProps : MonoBehaviour 
	{
		public Vector2 ForegroundSize;
		public Vector2 BackgroundSize;
		public Vector2 ColliderSize;
	}
}
