/*
 * Checks whether the protagonist or any corpse in the room lies inside one vision cone and reports
 * each hit to the detection controller on behalf of the owning object. UpdateVision gathers the
 * candidates and ProcessObject tests each one.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    class AIVision {
        readonly VisionCone _visionCone;
        readonly RoomUnitController _roomUnitController;
        readonly UnityEngine.Object _mainObject;

        public AIVision(VisionCone visionCone, RoomUnitController roomUnitController, UnityEngine.Object mainObject) {
            _visionCone         = visionCone;
            _roomUnitController = roomUnitController;
            _mainObject         = mainObject;
        }

        public void UpdateVision() {
            var protagonist = GameplayController.PlayerController.Protagonist;

            // The protagonist is a candidate only when it has a covering behaviour, is not
            // covering, and is not running to its start node.
            if( protagonist.coveringBehaviour != null && !protagonist.coveringBehaviour.IsCovering() && !GameplayController.PlayerController.isPlayerRunToStartNode )
                ProcessObject(protagonist.gameObject);

            foreach (var corpse in _roomUnitController.Corpses)
                ProcessObject(corpse);
        }

        void ProcessObject(GameObject obj) {
            if( obj == null )
                throw new ArgumentNullException("obj");

            // Corpses are tested at their ragdoll's position. Other objects are tested at their
            // own transform.
            var     ca  = obj.GetComponent<CorpseActor>();
            Vector3 pos = ca != null ? ca.Ragdoll.transform.position : obj.transform.position;

            if( _visionCone.IsPointInCone(pos) && GameplayController.DetectionController != null )
                GameplayController.DetectionController.DetectObject(_mainObject, obj);
        }
    }
}
