/*
 * Applies room render settings at two moments. When the level loads, the player's current room
 * settings are applied instantly. When the player starts opening a door, the next room's settings
 * begin blending in, RoomTransitionInterpolator receives both rooms, and
 * MessageRenderParamsUpdated is sent with the next room. Subscriptions are made in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RenderParamsController : MonoBehaviour, LevelLoadedMessage.ISubscriber, Message.ISubscriber, MessagePlayerStartOpeningDoor.ISubscriber
    {
        void Awake ()
        {
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage> ().Subscribe (this);
        }

        void OnDestroy ()
        {
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
            GameMessenger.Get<LevelLoadedMessage> ().Unsubscribe (this);
        }

        public void OnPlayerStartOpeningDoor(PlayerNode node)
        {
            var prevRoom = node.ParentRoom.GetComponent<Room>();
            // Level.Instance.GetNextRoom picks the room that follows. That room needs a
            // RenderParams component for the next call.
            var nextRoom = Level.Instance.GetNextRoom(prevRoom);
            nextRoom.GetComponent<RenderParams>().Interpolate();
            RoomTransitionInterpolator.Interpolate(prevRoom, nextRoom);

            GameMessenger.Get<MessageRenderParamsUpdated>().Send(nextRoom);
        }

        public void OnLevelLoaded ()
        {
            Room currentRoom = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom;
            currentRoom.GetComponent<RenderParams>().ApplyInstant();
        }
    }
}
