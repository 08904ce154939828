/*
 * Keeps the list of lights and the ambient colour that a unit's current room supplies to the light
 * data base class. It follows the unit's room change event and, for non-enemies, door messages,
 * rebuilding the list each time. The feature is switched off when the shader LOD is 100 or lower.
 * Lights are stored with distance 0; the message and room handlers sort after collecting, while
 * Start and SetAffectedUnit do not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CharacterLightDataCollector :
        LightDataCollector,
        Message.ISubscriber,
        MessageDoorClosed.ISubscriber,
        MessagePlayerStartOpeningDoor.ISubscriber,
        MessageRenderParamsUpdated.ISubscriber
    {
        /// <summary>
        /// Enemies skip door messages and react only to their own unit's room changes.
        /// </summary>
        public bool Enemy = false;

        private List<LightDistStruct> _lights = new List<LightDistStruct>();
        // well, actually here we have diffuse color
        private Color _ambient = Color.black;
        /// <summary>
        /// Nothing in this class assigns a light here, so GetGlobalLight returns null.
        /// </summary>
        private Light _globalLight = null;
        private Unit _affectedUnit;



        public void CollectLightsInRoom(Room room)
        {
            Reset();
            CollectLights(room);
        }

        /// <summary>
        /// Unhooks the previous unit's room event before hooking the new one, so only one unit
        /// drives the list; passing null just detaches. Does nothing at low shader LOD.
        /// </summary>
        public void SetAffectedUnit(Unit unit)
        {
            if (Env.qualitySettings.Quality.currentQuality.shadersLod <= 100)
                return;

            if (_affectedUnit != null)
            {
                _affectedUnit.roomBehaviour.roomChangedEvent -= OnRoomChanged;
            }

            _affectedUnit = unit;

            if (_affectedUnit != null)
            {
                Reset();
                _affectedUnit.roomBehaviour.roomChangedEvent += OnRoomChanged;
                if (_affectedUnit.roomBehaviour.CurrentRoom != null)
                {
                    CollectLights(_affectedUnit.roomBehaviour.CurrentRoom);
                }
            }
        }

        #region LightDataCollector implementation
        public override List<LightDistStruct> GetLights()
        {
            return _lights;
        }

        public override Color GetAmbient()
        {
            return _ambient;
        }

        public override Light GetGlobalLight()
        {
            return _globalLight;
        }
        #endregion

        #region MessageRenderParamsUpdated.ISubscriber implementation
        public void OnRenderParamsUpdated()
        {
        }
        #endregion

        #region MessageDoorClosed.ISubscriber implementation
        public void OnDoorClosed(Room room)
        {
            CollectLightsInRoom(room);
            SortLights();
        }
        #endregion

        #region MessagePlayerStartOpeningDoor.ISubscriber implementation
        public void OnPlayerStartOpeningDoor(PlayerNode node)
        {
            Room constructor = node.ParentRoom.GetComponent<Room>();
            if (constructor)
            {
                CollectLightsInRoom(constructor);
                // CollectLights appends without clearing, so the list holds the current room's
                // lights plus the next room's, and the ambient ends up as the next room's. With no
                // next room, the null branch adds every active light and sets ambient to black.
                CollectLights(Level.Instance.GetNextRoom(constructor));
                SortLights();
            }
        }
        #endregion

        private void CollectLights(Room room)
        {
            if (room != null)
            {
                // Expects a RenderParams component on the room's object.
                _ambient = room.gameObject.GetComponent<RenderParams>().AmbientColor;
                room.RealLights.ForEach(l => _lights.Add(new LightDistStruct(l, 0f)));
            }
            else
            {
                // Without a room, falls back to black ambient and every active light in the scene.
                _ambient = Color.black;
                var lights = new  List<Light>(NGUITools.FindActive<Light>());
                lights.ForEach(l => _lights.Add(new LightDistStruct(l, 0f)));
            }
        }

        private void Reset()
        {
            _lights.Clear();
            _globalLight = null;
        }


        private void OnRoomChanged(Room room)
        {
            CollectLightsInRoom(room);
            SortLights();
        }

        private void OnDestroy()
        {
            Reset();
            // Mirrors Start: door subscriptions exist only for non-enemies.
            if (!Enemy)
            {
                GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
                GameMessenger.Get<MessageDoorClosed>().Unsubscribe(this);
            }
            GameMessenger.Get<MessageRenderParamsUpdated>().Unsubscribe(this);
        }

        private void Start()
        {
            if (Env.qualitySettings.Quality.currentQuality.shadersLod <= 100)
            {
                // Removes the component at low shader LOD so it collects nothing.
                Destroy(this);   
                return;
            }

            // Falls back to a Unit on the same object when SetAffectedUnit was not called earlier.
            if (_affectedUnit == null)
                _affectedUnit = gameObject.GetComponent<Unit>();

            if (!Enemy)
            {
                GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
                GameMessenger.Get<MessageDoorClosed>().Subscribe(this);
            }
            GameMessenger.Get<MessageRenderParamsUpdated>().Subscribe(this);

            if (_affectedUnit != null)
            {
                Reset();
                // Removing first keeps the handler from being attached twice when SetAffectedUnit
                // already hooked this unit before Start.
                _affectedUnit.roomBehaviour.roomChangedEvent -= OnRoomChanged;
                _affectedUnit.roomBehaviour.roomChangedEvent += OnRoomChanged;
                if (_affectedUnit.roomBehaviour.CurrentRoom != null)
                {
                    CollectLights(_affectedUnit.roomBehaviour.CurrentRoom);
                }
            }
        }

    }

}
