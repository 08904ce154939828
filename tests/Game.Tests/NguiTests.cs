using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NguiTests
	{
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
