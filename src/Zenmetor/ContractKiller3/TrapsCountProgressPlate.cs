/*
 * A plate showing collected parts for a trap against the amount its next evolve needs, with a
 * label and a slider. When parts were just added it animates both from the old count to the new
 * one. At max level the slider is full and the label's total shows 0.
 */
namespace Zenmetor.ContractKiller3
{
  using UnityEngine;
  using Model;
  using Localization;
  using UIAnimation;

  public class TrapsCountProgressPlate : MonoBehaviour
  {
    public const string PREFAB_PATH = "GUI/Menu/Prefabs/TrapsCountProgressPlate";

    public LabelLocalization Label;
    public UISlider Slider;

    private StoreItemRef _item;

    public static TrapsCountProgressPlate Create(Transform parent)
    {
      GameObject go = Utils.LoadAndInstantiate(PREFAB_PATH);
      Utils.PlaceUnderAndApplyLayer(go, parent);
      TrapsCountProgressPlate plate = go.GetComponent<TrapsCountProgressPlate>();
      return plate;
    }

    public void Init(StoreItemRef item, int addedParts)
    {
      _item = item;
      gameObject.SetActive(true);
      Fill(addedParts);
    }

    private void Fill(int addedParts)
    {
      // Level 0 is treated as 1. The evolve index is level - 1, clamped to the last entry; max
      // level means level > evolves.Count. E.g. 3 evolves: level 2 uses evolves[1], and level 4
      // uses evolves[2] and is max.
      TrapRef trapRef = _item.item as TrapRef;
      int trapLevel = Env.play.rules.GetTrapLevel(trapRef);
      trapLevel = trapLevel == 0 ? 1 : trapLevel;
      string lastEvolvingId = trapLevel - 1 >= trapRef.evolves.Count ? trapRef.evolves[trapRef.evolves.Count - 1] : trapRef.evolves[trapLevel - 1];
      var er = Env.play.reference.Get<EvolveRef>(lastEvolvingId);
      bool isMaxLevel = trapLevel > trapRef.evolves.Count;
      int ingredientsTotal = er.itemsCount;
      int countAll = Env.play.rules.GetTrapCount(trapRef);

      // The count cannot go back below zero: added parts are capped at the current total.
      addedParts = Mathf.Min(addedParts, countAll);

      float animationDelay = 0.3f;
      float animationSpeedTime = 1.2f;
      string format = Strings.GetString("LID_TRAP_PARTS_FOUND");
      string maxText = isMaxLevel ? "0" : ingredientsTotal.ToString();
      // The label first shows the count before the addition.
      Label.nonLocalizedText = string.Format(format, countAll - addedParts, maxText);

      if (addedParts > 0 && !isMaxLevel)
      {
        var labelAnimationComp = Label.gameObject.AddComponent<UIAnimationCountText>();
        labelAnimationComp.Setup(countAll - addedParts, countAll, animationDelay, animationSpeedTime, Interpolators.EasingType.Linear, f => { return string.Format(format, Mathf.RoundToInt(f), ingredientsTotal); });
        labelAnimationComp.SetSkipFrame(3);
        labelAnimationComp.ForcePlay();
      }

      // Fractions of the requirement, each clamped to 1; e.g. 7 parts with 3 just added and 10
      // needed gives a slide from 0.3 to 0.7.
      float fromValue = (float)(countAll - addedParts) / ingredientsTotal;
      float toValue = (float)(countAll) / ingredientsTotal;
      if (fromValue > 1)
        fromValue = 1;

      if (isMaxLevel)
      {
        fromValue = 1;
      }
      
      Slider.value = fromValue;

      if (toValue > 1)
        toValue = 1;

      // With no parts at all, the slider's fill is hidden.
      Slider.foregroundWidget.gameObject.SetActive(countAll > 0);

      // No slider animation when the old value is already full.
      if (addedParts > 0 && fromValue < 1 && !isMaxLevel)
      {
        var sliderAnimation = Slider.gameObject.AddMissingComponent<UIAnimationCustomFieldFloat>();
        sliderAnimation.from = fromValue;
        sliderAnimation.to = toValue;
        sliderAnimation.component = Slider;
        sliderAnimation.field = "value";
        sliderAnimation.easingType = Interpolators.EasingType.Linear;
        sliderAnimation.duration = animationSpeedTime;

        sliderAnimation.delayAfterStart = animationDelay;
        sliderAnimation.skipFramesAfterStart = 3;

        sliderAnimation.Play();
      }
    }
  }
}
