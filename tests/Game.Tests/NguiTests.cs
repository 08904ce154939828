using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NguiTests
	{
		static Transform AddChild(Transform parent, string name, bool active)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go.transform;
		}

		[Fact]
		public void GridRepositionPutsActiveChildrenOnCellsAndSkipsInactiveOnes()
		{
			EngineHost.Reset();
			var grid = new GameObject("Grid").AddComponent<UIGrid>();
			grid.cellWidth = 100f;
			grid.cellHeight = 50f;
			grid.maxPerLine = 2;
			Transform a = AddChild(grid.transform, "a", true);
			Transform hidden = AddChild(grid.transform, "hidden", false);
			hidden.localPosition = new Vector3(7f, 7f, 0f);
			Transform b = AddChild(grid.transform, "b", true);
			Transform c = AddChild(grid.transform, "c", true);
			c.localPosition = new Vector3(0f, 0f, -3f);

			grid.Reposition();

			// Rows fill left to right and go downwards; the inactive child takes no cell and stays put.
			Assert.Equal(new Vector3(0f, 0f, 0f), a.localPosition);
			Assert.Equal(new Vector3(100f, 0f, 0f), b.localPosition);
			Assert.Equal(new Vector3(0f, -50f, -3f), c.localPosition);
			Assert.Equal(new Vector3(7f, 7f, 0f), hidden.localPosition);
			Assert.Equal(new[] { a, b, c }, new List<Transform>(grid.GetChildList()));
		}

		[Fact]
		public void DisabledButtonIgnoresClicksAndEnabledOneRunsOnClickAsCurrent()
		{
			EngineHost.Reset();
			var button = new GameObject("Button").AddComponent<UIButton>();
			var clickedBy = new List<UIButton>();
			button.onClick.Add(new EventDelegate(() => clickedBy.Add(UIButton.current)));

			button.SetEnabled(false);
			button.gameObject.SendMessage("OnClick");
			Assert.Empty(clickedBy);
			Assert.Equal(UIButtonColor.State.Disabled, button.state);

			button.SetEnabled(true);
			button.gameObject.SendMessage("OnClick");
			Assert.Equal(new[] { button }, clickedBy);
			Assert.Null(UIButton.current);
		}
	}
}
