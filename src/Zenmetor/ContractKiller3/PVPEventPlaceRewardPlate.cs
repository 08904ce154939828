/*
 * Base for reward rows that cover a range of event places. Init writes the place label and links
 * the row to the scroll view. It then recolours every decoration with the colour whose index
 * matches the event state, keeping each decoration's own alpha. Subclasses call this Init first
 * and then fill in their own reward content.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public abstract class PVPEventPlaceRewardPlate : MonoBehaviour
	{
        public enum State
        {
            /// <summary>
            /// The numeric values index the Colors lists, so their order must match the colour
            /// entries set in the inspector.
            /// </summary>
            GLOBAL = 0,
            BRACKET = 1,
            CLAN = 2,
            /// <summary>
            /// PLAYER shares index 0 with GLOBAL, so both states use the same colour.
            /// </summary>
            PLAYER = GLOBAL
        }

		public LabelLocalization Places;
		public List<Color> Colors;

        public List<UIWidget> ColoredDecorations;

		public void Init(long placeFrom, long placeTo, State eventState, UIScrollView scrollView)
		{
			if (Places != null)
			{
				// A range of one place uses the single-rank text. For example, 3 to 3 gives the
				// single form, and 4 to 10 gives the range form.
				if (placeFrom == placeTo)
				{
					Places.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_RANK_DIGIT", placeFrom);
				}
				else
				{
					Places.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_RANK_DIGITS", placeFrom, placeTo);
				}
			}

			// Requires a UIDragScrollView on the same object.
			GetComponent<UIDragScrollView>().scrollView = scrollView;

			var index = (int)eventState;

            // When the list is too short for the index, decorations keep their prefab colours. For
            // example, CLAN is index 2 and needs at least three colours.
            if (ColoredDecorations != null && Colors != null && Colors.Count >= index + 1)
            {
                var color = Colors[index];
                foreach (var decoration in ColoredDecorations)
                {
                    color.a = decoration.color.a;
                    decoration.color = color;
                }
            }
		}
	}
}
