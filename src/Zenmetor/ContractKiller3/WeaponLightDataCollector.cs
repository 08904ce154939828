/*
 * Supplies lighting data for a weapon. With a ParentWeapon whose owner is a Unit, every query is
 * forwarded to that unit's CharacterLightDataCollector. Without a ParentWeapon it snapshots all
 * active lights once in Start, with black ambient and no global light.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponLightDataCollector : LightDataCollector
    {
        public AmmoWeapon ParentWeapon;

        private LightDataCollector _parentLightDataCollector;
        private List<LightDistStruct> _lights = new List<LightDistStruct>();
        
        public override List<LightDistStruct> GetLights()
        {
            // Unity's object truth test also treats a destroyed collector as missing; a
            // ParentWeapon whose owner is not a Unit, or lacks the collector, falls back to the
            // empty list.
            if (_parentLightDataCollector)
            {
                return _parentLightDataCollector.GetLights();
            }
            return _lights;
        }

        public override Color GetAmbient()
        {
            if (_parentLightDataCollector)
            {
                return _parentLightDataCollector.GetAmbient();
            }
            return Color.black;
        }

        public override Light GetGlobalLight()
        {
            if (_parentLightDataCollector)
            {
                return _parentLightDataCollector.GetGlobalLight();
            }
            return null;
        }

        private void CollectLights()
        {
            List<Light> lights = new List<Light>(NGUITools.FindActive<Light>());
            // Each light is stored with a distance of 0.
            lights.ForEach(l => _lights.Add(new LightDistStruct(l, 0)));
        }

        public void Start()
        {
            if (ParentWeapon != null)
            {
                Unit parentUnit = ParentWeapon.owner as Unit;
                if (parentUnit != null)
                {
                    _parentLightDataCollector = parentUnit.GetComponent<CharacterLightDataCollector>();
                }
            }
            else
            {
                CollectLights();
            }
        }
	}
}
