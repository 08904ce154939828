/*
 * Voiceover ack entry holding a placement, a probability, sound ids and a system timeout.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class VoiceoverAckRef : EntityRef
    {
        public VoiceoverPlacementType placement;
        public float probability;
        public List<string> soundIds;
        public float systemTimeout;
    }
}
