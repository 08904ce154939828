using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Gameplay
{
	/// <summary>
	/// Chooses how the enemies of a level look. An appearance may be bound to a nav mesh (a place)
	/// and to a chapter; for every appearance tag the closest match wins: bound to both, then to the
	/// nav mesh, then to the chapter, then to neither.
	/// </summary>
	public static class EnemyAppearanceController
	{
		/// <summary>
		/// One appearance per tag for the place and chapter, each replaced by its override when the
		/// overrides name it (an opponent's skin in a duel).
		/// </summary>
		public static IEnumerable<EnemyAppearanceRef> GetAppearanceRefs(string navmeshId, string chapter, IReference reference,
			Dictionary<string, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			var best = new Dictionary<string, EnemyAppearanceRef>();
			var bestScore = new Dictionary<string, int>();

			foreach (EnemyAppearanceRef appearance in reference.GetAll<EnemyAppearanceRef>())
			{
				if (appearance.navmesh_id != null && appearance.navmesh_id != navmeshId)
					continue;
				if (appearance.chapter_id != null && appearance.chapter_id != chapter)
					continue;

				int score = (appearance.navmesh_id != null ? 2 : 0) + (appearance.chapter_id != null ? 1 : 0);
				string tag = appearance.enemy_appearance_tag ?? string.Empty;
				int current;
				if (!bestScore.TryGetValue(tag, out current) || score > current)
				{
					bestScore[tag] = score;
					best[tag] = appearance;
				}
			}

			var result = new List<EnemyAppearanceRef>();
			foreach (EnemyAppearanceRef appearance in best.Values)
			{
				EnemyAppearanceRef chosen;
				if (enemyAppearanceOverrides == null || !enemyAppearanceOverrides.TryGetValue(appearance.id, out chosen))
					chosen = appearance;
				if (!result.Contains(chosen))
					result.Add(chosen);
			}
			return result;
		}
	}
}
