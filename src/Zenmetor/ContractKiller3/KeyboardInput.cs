/*
 * Turns keyboard keys into input messages. Each frame it checks every key in _keyEvents and sends
 * the mapped MessageInput type with true on key down and false on key up. Pressing K also deals
 * every unit in the player's current room damage 1 greater than its hp, using a CheatsWeapon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class KeyboardInput : MonoBehaviour
    {
        private MessageInput _message;
        private CheatsWeapon _weapon = new CheatsWeapon();

        /// <summary>
        /// Adding an entry here is all it takes for another key to send an input type.
        /// </summary>
        private Dictionary<KeyCode, MessageInput.Type>
            _keyEvents = new Dictionary<KeyCode, MessageInput.Type>()
            {
                { KeyCode.Space, MessageInput.Type.Fire },
                { KeyCode.R, MessageInput.Type.Reload },
                { KeyCode.A, MessageInput.Type.Left },
                { KeyCode.W, MessageInput.Type.Forward },
                { KeyCode.D, MessageInput.Type.Right },
                { KeyCode.C, MessageInput.Type.Crouch }
            };

        void Awake()
        {
            _message = GameMessenger.Get<MessageInput>();
        }

        void Update()
        {
            CheckKeys();
        }

        void CheckKeys()
        {
            foreach (var key in _keyEvents)
            {
                CheckKey(key.Key, key.Value);
            }
        }

        void CheckKey(KeyCode keyCode, MessageInput.Type inputType)
        {
            if (Input.GetKeyDown(keyCode))
            {
                _message.Send(inputType, true);
            }
            else if (Input.GetKeyUp(keyCode))
            {
                _message.Send(inputType, false);
            }

            // This K check sits inside CheckKey, so it runs once per mapped key each frame. With
            // six entries, one K press applies the damage up to six times in that frame.
            if (Input.GetKeyDown(KeyCode.K))
            {
                var playerController = GameplayController.PlayerController;
                if (!playerController)
                {
                    return;
                }

                // Copies the unit list first, so the loop does not enumerate a collection that the
                // damage may change.
                var units = new List<Unit>(playerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units);
                foreach (var unit in units)
                {
                    unit.destructible.ReceiveDamage(_weapon, new Destructible.DamageDescription(unit.destructible.hp + 1.0f, 1f, 1f, 1f, false, false), null);
                }
            }
        }
    }
}
