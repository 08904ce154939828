using System.IO;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The reference as the running client holds it: lookups and overrides of IReference, plus the
	/// post-load caching, the entity refresh and the timed override schedule.
	/// </summary>
	public interface IClientRuntimeReference : Model.IReference
	{
		PatchingSchedule<ReferencePatch> patchingSchedule { get; }

		IOperation postLoadProcess();
		void PostLoadProcessInRow();
		IOperation RefreshEntities();
		void RefreshEntitiesInRow();

		void ParsePatchingSchedule(Stream xmlReferenceOverride);
		PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(string id, string propertyName);

		void ResetReflectionCache();
	}
}
