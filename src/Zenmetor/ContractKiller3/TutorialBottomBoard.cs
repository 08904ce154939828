/*
 * Finds bottom bar buttons by fixed scene object names and toggles tutorial focus on them; focus
 * blinks the button and enables its collider.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public static class TutorialBottomBoard
    {
        public enum Button { Home, Store, Base, Social, PVP, Campaign, Fight }

        /// <summary>
        /// All seven Button values are mapped; the indexer in GetButtonObject throws for an
        /// unmapped key.
        /// </summary>
        private static Dictionary<Button, string> ButtonObjectNames = new Dictionary<Button, string>
            {
                { Button.Home, "0. ButtonHome" },
                { Button.PVP, "5. ButtonPVP" },
                { Button.Social, "4. ButtonSocial" },
                { Button.Store, "1. ButtonStore" },
                { Button.Campaign, "7. ButtonCampaign" },
                { Button.Base, "3. ButtonBaseManagment" },
                { Button.Fight, "ButtonFight" },
            };

        public static UIWidget GetButtonWidget(Button button)
        {
            GameObject buttonObject = GetButtonObject(button);
            return buttonObject.GetComponent<UIWidget>();
        }

        public static void SetButtonFocus(Button button, bool focus)
        {
            GameObject buttonObject = GetButtonObject(button);
            UIWidget widget = buttonObject.GetComponent<UIWidget>();

            if (focus)
            {
                UIAnimationPresets.StartTutorialBlinking(widget);
                widget.collider.enabled = true;
            }
            else
            {
                // Unfocusing stops the blinking but leaves the collider enabled.
                UIAnimationPresets.StopTutorialBlinking(widget);
            }
        }

        private static GameObject GetButtonObject(Button button)
        {
            // GameObject.Find searches by name on every call and returns only active objects, so
            // an inactive or missing button yields null.
            return GameObject.Find(ButtonObjectNames[button]);
        }
    }
}
