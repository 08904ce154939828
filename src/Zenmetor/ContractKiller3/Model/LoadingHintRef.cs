/*
 * Hint record whose mission_objective text is turned into a nullable ObjectiveType when
 * CacheReference runs.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingHintRef : EntityRef
	{
		public string lid_hint;
		
		public float weight;
		
		public LoadingHintMissionType mission_type;
		
		public LoadingHintMissionDistanceType mission_distance_type;

		public string mission_objective;

		public LoadingHintRef() : base()
		{

		}

		public ObjectiveType? mission_objective_parsed { get; private set; }

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			ObjectiveType? objectiveType;
			// Null or empty text gives null. Otherwise Enum.Parse needs an exact, case-sensitive
			// name or numeric value and throws ArgumentException for unknown text.
			if (string.IsNullOrEmpty(this.mission_objective))
			{
				objectiveType = null;
			}
			else
			{
				objectiveType = new ObjectiveType?((ObjectiveType)Enum.Parse(typeof(ObjectiveType), this.mission_objective));
			}
			this.mission_objective_parsed = objectiveType;
		}
	}
}
