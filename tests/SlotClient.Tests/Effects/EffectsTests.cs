using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// Effects and helper scripts, each opened from its view under Resources/ as the Player's `open` does.
public class EffectsTests : IDisposable
{
	readonly string root = EngineHost.Root, data = EngineHost.DataPath;
	readonly List<string> log = new List<string>();

	static string Here([CallerFilePath] string f = "") { return Path.GetDirectoryName(f); }

	public EffectsTests()
	{
		EngineHost.Root = Path.Combine(Here(), "../Engine");
		EngineHost.LoadScene("Empty");
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../.."));
		Application.RegisterLogCallback((text, stack, type) => log.Add(text));
	}

	public void Dispose()
	{
		Application.RegisterLogCallback(null);
		EngineHost.Root = Path.Combine(Here(), "../Engine");
		EngineHost.LoadScene("Empty");
		EngineHost.Root = root;
		EngineHost.DataPath = data;
	}

	static int Count(GameObject parent, string name)
	{
		return parent.GetComponentsInChildren<Transform>().Count(t => t.gameObject.name == name);
	}

	[Fact]
	public void CoinFlightSendsEachCoinToTheIconThenStopsItsPulseAndRemovesTheCoins()
	{
		GameObject ui = new GameObject("UI Root"), fx = new GameObject("effectCamera"), from = new GameObject("from"), to = new GameObject("to");
		fx.transform.parent = ui.transform;
		from.transform.parent = fx.transform;
		to.transform.parent = fx.transform;
		to.transform.position = new Vector3(4, 2, 0);
		to.AddComponent<PulseScale>();
		UILabel cash = new GameObject("cash").AddComponent<UILabel>();
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "effects-tests-" + Guid.NewGuid().ToString("N"));
		DataStoreAgent.Instance().UpdateUserData(new UserData { chips = 1234 });
		FlyCoinsEffect.Instance().FlyChipsTo(100, from.transform, to.transform, cash, 4);
		EngineHost.RunFor(1.2f);
		Assert.Equal(4, Count(fx, "jinbi(Clone)"));
		EngineHost.RunFor(1.5f);
		Assert.Equal(DataStoreAgent.Instance().getUserChip().ToString("#,##0"), cash.text);
		EngineHost.RunFor(2f);
		Assert.Equal(0, Count(fx, "jinbi(Clone)"));
		Assert.Equal(new Vector3(1, 1, 1), to.transform.localScale);
	}

	[Fact]
	public void FillBarMovesByWholeStepsAndTurnsItsEffectOnAndOff()
	{
		GameObject bar = EngineHost.Open("Helpers/FxFillAmountPlayer");
		FxFillAmountPlayer player = bar.GetComponent<FxFillAmountPlayer>();
		UISprite sprite = bar.GetComponent<UISprite>();
		GameObject fx = bar.transform.Find("fx").gameObject;
		EngineHost.RunFor(1.2f);
		Assert.Equal(1f, player.wantFillAmount);
		Assert.True(fx.activeSelf);
		player.fillLess = true;
		EngineHost.RunFor(0.1f);
		player.fillLess = true;
		EngineHost.RunFor(0.6f);
		Assert.Equal(0.5f, player.wantFillAmount);
		Assert.InRange(sprite.fillAmount, 0.45f, 0.5f);
		Assert.True(fx.activeSelf);
		player.fillLess = true;
		EngineHost.RunFor(0.1f);
		player.fillLess = true;
		EngineHost.RunFor(0.6f);
		Assert.Equal(0f, player.wantFillAmount);
		Assert.False(fx.activeSelf);
		player.fillLess = true;
		EngineHost.RunFor(0.1f);
		Assert.Equal(0f, player.wantFillAmount);
		player.fillAdd = true;
		EngineHost.RunFor(0.5f);
		Assert.Equal(0.25f, player.wantFillAmount);
		Assert.InRange(sprite.fillAmount, 0.25f, 0.3f);
	}

	[Fact]
	public void SliderSnapsToFifthsAndShowsTheCoinsOfTheStep()
	{
		GameObject view = EngineHost.Open("Helpers/CustomSlider");
		UISlider slider = view.GetComponent<UISlider>();
		UILabel coins = view.transform.Find("coins").GetComponent<UILabel>();
		slider.value = 0.13f;
		Assert.Equal(0.2f, slider.value, 4);
		Assert.Equal("500", coins.text);
		slider.value = 0.5f;
		Assert.Equal(0.6f, slider.value, 4);
		Assert.Equal("1500", coins.text);
		slider.value = 0.9f;
		Assert.Equal(1f, slider.value, 4);
		Assert.Equal("2000", coins.text);
	}

	[Fact]
	public void DailyBonusNoticeIsScheduledAfterThreeSecondsForADailyRepeatAndStopCancelsIt()
	{
		EngineHost.Open("Helpers/NotificationTest");
		EngineHost.Gui("每日奖励测试");
		EngineHost.RunFor(2.8f);
		Assert.DoesNotContain(log, l => l.Contains("Notification("));
		EngineHost.RunFor(0.4f);
		Assert.Contains(log, l => l.Contains(".sendRepeatingNotification(3, 30, 86400, " + LocalPushNotification.DAILY_BONUS + ")"));
		EngineHost.Gui("STOP");
		EngineHost.Step(0.03f);
		Assert.Contains(log, l => l.Contains(".cancelNotification(3)"));
		Assert.Contains(log, l => l.Contains(".cancelNotification(2)"));
	}

	[Fact]
	public void FollowMoveFliesItsEffectToTheEndPointOnStart()
	{
		GameObject view = EngineHost.Open("Helpers/FxFollowMove");
		Transform star = view.transform.Find("star");
		EngineHost.RunFor(0.5f);
		Assert.InRange(star.position.x, 0.5f, 3.5f);
		EngineHost.RunFor(0.7f);
		Assert.Equal(new Vector3(4, 2, 0), star.position);
	}

	[Fact]
	public void GameTipLabelShowsItsTextUnderTheRootThenGoesAfterItsLifeTime()
	{
		new GameObject("UI Root").AddComponent<UIRoot>();
		EngineHost.Open("Helpers/ParticleTestCase");
		EngineHost.Gui("创建游戏提示");
		EngineHost.RunFor(2.9f);
		Assert.Equal("Thanks, your friends will get free spins sent by you", EngineHost.Find("UI Root/LabelGO").GetComponent<UILabel>().text);
		EngineHost.RunFor(0.2f);
		Assert.Null(EngineHost.Find("UI Root/LabelGO"));
	}
}
