/*
 * Shows how many recipe parts the player has for a craftable store item as a found/total label and
 * a slider. When parts were just added, both animate from the earlier count to the new one. Create
 * instantiates the prefab under a parent. Init hides the plate for items that cannot be crafted
 * and otherwise calls Fill.
 */
namespace Zenmetor.ContractKiller3
{
	using Zenmetor;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.UIAnimation;
	using UnityEngine;

	public class CraftProgressPlate : MonoBehaviour
	{
		public const string PREFAB_PATH = "GUI/Menu/Prefabs/CraftProgressPlate";

		public LabelLocalization Label;
		public UISlider Slider;
		public static CraftProgressPlate Create(Transform parent)
		{
			var obj = Utils.LoadAndInstantiate(PREFAB_PATH);
			Utils.PlaceUnderAndApplyLayer(obj, parent);
			return obj.GetComponent<CraftProgressPlate>();
		}

		StoreItemRef _item;

		public void Init(StoreItemRef item)
		{
			Init(item, 0);
		}

		public void Init(StoreItemRef item, long addedParts)
		{
			_item = item;
			var craftable = Env.store.CanBeCrafted(item);
			this.gameObject.SetActive(craftable);
			if (craftable)
				Fill(addedParts);
		}

		void Fill(long addedParts)
		{
			float delayBeforeAnim = 0.3f;
			float animDuration = 1.2f;
			long availableIngredientsCount = Env.play.GetAvailableIngredientsCount(_item.craftRecipe);
			int ingredientsTotal = Env.play.GetSumIngedientsCount(_item.craftRecipe);
			// Clamping example: with 12 parts available, a total of 10 and 5 added, added stays 5,
			// then drops by the 2 surplus parts to 3, and available becomes 10. The display then
			// runs from 7/10 to 10/10, so parts beyond the total never count as new progress.
			addedParts = (long)Mathf.Min(addedParts, availableIngredientsCount);
			addedParts = (long)Mathf.Max(0, addedParts - Mathf.Max(availableIngredientsCount - ingredientsTotal, 0));
			availableIngredientsCount = (long)Mathf.Min(availableIngredientsCount, ingredientsTotal);

			var text = Localization.Strings.GetString("LID_CRAFT_PARTS_FOUND");
			// The label first shows the count before the added parts, filled into the localized
			// format as shown count and then total.
			Label.nonLocalizedText = string.Format(text, availableIngredientsCount - addedParts, ingredientsTotal);

			if (addedParts > 0)
			{
				var animation = Label.gameObject.AddComponent<UIAnimationCountText>();
				animation.Setup
				(
					availableIngredientsCount - addedParts,
					availableIngredientsCount,
					startDelay: delayBeforeAnim,
					duration: animDuration,
					easingType: Interpolators.EasingType.Linear,
					formatFunc: f => string.Format(text, Mathf.RoundToInt(f), ingredientsTotal)
				);
				animation.SetSkipFrame(3);
				animation.ForcePlay();
			}

			// With the numbers above, the slider starts at 7/10 = 0.7 and animates to 1.0.
			var prevPartsRatio = ((float)availableIngredientsCount - addedParts) / ingredientsTotal;
			var partsRatio = (float)availableIngredientsCount / ingredientsTotal;
			Slider.value = prevPartsRatio;
			// The fill is hidden when no parts are available at all.
			Slider.foregroundWidget.gameObject.SetActive(availableIngredientsCount > 0);

			if (addedParts > 0)
			{
				// AddMissingComponent reuses an animation component already on the slider. The
				// delay, duration and frame skip match the label's, so the bar and the count move
				// together.
				var uiAnimationCustomFieldFloat = NGUITools.AddMissingComponent<UIAnimationCustomFieldFloat>(Slider.gameObject);
				uiAnimationCustomFieldFloat.from = prevPartsRatio;
				uiAnimationCustomFieldFloat.to = partsRatio;
				uiAnimationCustomFieldFloat.component = Slider;
				uiAnimationCustomFieldFloat.field = "value";
				uiAnimationCustomFieldFloat.easingType = Interpolators.EasingType.Linear;
				uiAnimationCustomFieldFloat.duration = animDuration;
				uiAnimationCustomFieldFloat.delayAfterStart = delayBeforeAnim;
				uiAnimationCustomFieldFloat.skipFramesAfterStart = 3;
				uiAnimationCustomFieldFloat.Play();
			}
		}
	}
}
