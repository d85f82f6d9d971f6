using System;
using System.IO;
using UnityEngine;
using Xunit;

// ClickSender (src/Assets/Scripts/ClickSender.cs) driven through the engine stand-in: clicks as NGUI's camera sends them, holds over frames.
[Collection("Engine")]
public class ClickSenderTests
{
	public ClickSenderTests()
	{
		EngineHost.Reset();
		// A fresh data folder per test, so saved prefs do not carry over between tests.
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "atlantis-test-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void ClickRaisesMouseClick()
	{
		GameObject button = new GameObject("Button");
		ClickSender sender = button.AddComponent<ClickSender>();
		int clicks = 0;
		ClickSenderEvent got = null;
		sender.MouseClick += e => { clicks++; got = e; };
		EngineHost.Frame();

		Assert.True(EngineHost.Click("Button"));

		Assert.Equal(1, clicks);
		Assert.Same(button, got.clicked_game_object);
		Assert.False(got.is_down);
	}

	[Fact]
	public void PressHeldLongerThanBorderRaisesMouseHold()
	{
		GameObject root = new GameObject("Panel");
		GameObject button = new GameObject("Booster");
		button.transform.parent = root.transform;
		ClickSender sender = button.AddComponent<ClickSender>();
		int clicks = 0, holds = 0, presses = 0;
		sender.MouseClick += e => clicks++;
		sender.MouseHold += e => holds++;
		sender.Press += e => presses++;
		EngineHost.Frame();

		button.SendMessage("OnPress", true);
		// 0.5 s is not yet a hold, and 0.7 s is. One press gives at most one hold.
		EngineHost.Wait(0.5f);
		Assert.Equal(0, holds);
		EngineHost.Wait(0.2f);
		Assert.Equal(1, holds);
		EngineHost.Wait(0.5f);
		Assert.Equal(1, holds);

		button.SendMessage("OnPress", false);
		button.SendMessage("OnClick");
		// A release after a hold sends no MouseClick. Press fires for both down and up, hence 2.
		Assert.Equal(0, clicks);
		Assert.Equal(1, holds);
		Assert.Equal(2, presses);

		// A short press afterwards is a click again.
		Assert.True(EngineHost.Click("Panel/Booster"));
		Assert.Equal(1, clicks);

		// So is a short press after a long one let go off the object, which sends no click.
		button.SendMessage("OnPress", true);
		// A long press let go with no OnClick, as when released off the object.
		EngineHost.Wait(0.7f);
		button.SendMessage("OnPress", false);
		Assert.True(EngineHost.Click("Panel/Booster"));
		Assert.Equal(2, clicks);
		Assert.Empty(EngineHost.Errors);
	}
}
