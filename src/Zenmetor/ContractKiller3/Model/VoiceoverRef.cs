/*
 * Voiceover record that, when cached, maps each placement to one ack resolved from its list of ack
 * ids.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class VoiceoverRef : EntityRef
    {
        public List<string> acks;
        public Dictionary<VoiceoverPlacementType, VoiceoverAckRef> acksMap;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // The map is rebuilt on each call, so caching again does not keep stale entries.
            acksMap = new Dictionary<VoiceoverPlacementType, VoiceoverAckRef>();
            for (int i = 0; i < acks.Count; ++i)
            {
                string ackId = acks[i];
                VoiceoverAckRef ackRef = reference.Get<VoiceoverAckRef>(ackId);
                VoiceoverAckRef refRef = null;
                // The first ack listed for a placement wins and later ones with the same placement
                // are skipped, e.g. acks A and B at one placement keep only A.
                if (acksMap.TryGetValue(ackRef.placement, out refRef)) continue;
                acksMap.Add(ackRef.placement, ackRef);
            }
        }
    }
}
