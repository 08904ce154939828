/*
 * Recolours UI widgets from palettes set in the inspector. A palette is a list of colours, and a
 * widget group is a list of widgets, both picked by index. ColorGroup and WidgetGroup fix the type
 * parameter of Group. Colours can be applied at once, with optional alpha preservation, or faded
 * in through TweenColor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ColorizableElements : MonoBehaviour
	{
		[System.Serializable]
		public class Group<T>
		{
			public List<T> items;
		}
		
		[System.Serializable]
		public class ColorGroup : Group<Color>
		{
		}
		
		[System.Serializable]
		public class WidgetGroup : Group<UIWidget>
		{
		}
		
		public List<ColorGroup> colorGroups;
		
		public List<WidgetGroup> widgetGroups;

		private const float ANIMATION_DURATION = 0.2f;

		/// <summary>
		/// Colours the first widget group from the first colour group: at once, or with animate each
		/// widget fades to the colour over ANIMATION_DURATION.
		/// </summary>
		public void ApplyColor(int colorIndex, bool animate)
		{
			// If animation is off, a list is empty, or the index is too large, this falls back to
			// setting the colour at once on group 0 without keeping alpha, and that call returns
			// without change for an index that is out of range.
			if (!animate || widgetGroups.Count == 0 || colorGroups.Count == 0 || colorIndex >= colorGroups[0].items.Count)
			{
				ApplyColor(0, colorIndex, 0, false);
				return;
			}
			foreach (UIWidget widget in widgetGroups[0].items)
			{
				TweenColor.Begin(widget.gameObject, ANIMATION_DURATION, colorGroups[0].items[colorIndex]);
			}
		}
		
		public void ApplyColor(int colorGroupIndex, int colorIndex, int widgetGroupIndex, bool preserveAlpha)
		{
			// Indexes that are out of range return silently and leave the widgets unchanged.
			if(widgetGroupIndex < 0 || widgetGroupIndex >= widgetGroups.Count)
			{ return; }
			
			if(colorGroupIndex < 0 || colorGroupIndex >= colorGroups.Count)
			{ return; }
			
			var wGroup = widgetGroups[widgetGroupIndex].items;
			var cGroup = colorGroups[colorGroupIndex].items;
			
			if(colorIndex >= cGroup.Count)
			{ return; }
			
			
			for(int i = 0; i < wGroup.Count; i++)
			{
				Apply(cGroup[colorIndex], wGroup, preserveAlpha);
			}
		}

		/// <summary>
		/// With preserveAlpha, each widget keeps its own alpha; for example, colour (1,0,0,1) on a
		/// widget with alpha 0.5 gives (1,0,0,0.5).
		/// </summary>
		private void Apply(Color color, List<UIWidget> targets, bool preserveAlpha)
		{
			for(int i = 0; i < targets.Count; i++)
			{
				if(preserveAlpha)
				{
					targets[i].color = new Color(color.r, color.g, color.b, targets[i].color.a);
				}
				else
				{
					targets[i].color = color;
				}
			}
		}
	}
}
