/*
 * Body skin record of prefab names and text keys. When cached, it parses its cutscene settings
 * list and resolves an optional voiceover.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PlayerBodySkinRef : EntityRef, IPackRef
    {
        public string carcassPrefab;
        public string rendererPrefab;
        public string handsPrefab;
        public bool modelInLanding;
        public string landingModelPrefab;
        public string landingIconPrefab;
        public string storeBannerPrefab;
        public string mmIconPrefab;
        public string profileIconPrefab;
        public string convertedList;
        public string lid_description;
        public string skinAppearance;
        public string skinAsOpponentIconPrefab;

        public string voiceoverId;
        public VoiceoverRef voiceover { get; private set; }

        public string pack_id { get; set; }
        public string profile_pack_id { get; set; }

		/// <summary>
		/// One entry of cutscenesMap, pairing a type tag with a settings tag.
		/// </summary>
		public class CutsceneSettings
		{
			public string type_tag, settings_tag;
		}

		public List<CutsceneSettings> cutscenesMap;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
		    // Parses convertedList with RefUtils.ReadAll into the cutscene entries, replacing any
		    // earlier list.
		    cutscenesMap = RefUtils.ReadAll<CutsceneSettings>(convertedList);
            // A null or empty voiceoverId leaves voiceover null instead of looking it up;
            // otherwise Get resolves it.
            voiceover = string.IsNullOrEmpty(voiceoverId) ? null : reference.Get<VoiceoverRef>(voiceoverId);
		}
	}
}
