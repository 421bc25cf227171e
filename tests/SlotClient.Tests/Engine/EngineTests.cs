/*
 * Tests single engine behaviours (pulse scale, path mover, game clock, dispatcher, messenger
 * helper, a view button) on their own. Each test begins and ends by loading this folder's Empty
 * scene, which clears what earlier tests left behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// First-commit scripts that only waited for engine behaviours, each doing its job through the engine stand-in.
public class EngineTests : IDisposable
{
	static string Dir([CallerFilePath] string f = "") { return Path.GetDirectoryName(f); }

	// Loads a scene from this folder's Scenes/, which destroys all that was not kept.
	static void Load(string scene)
	{
		// Root is swapped only for the load and restored in finally, so a failed load still leaves
		// later code pointing at the usual root.
		string root = EngineHost.Root;
		EngineHost.Root = Dir();
		try { EngineHost.LoadScene(scene); } finally { EngineHost.Root = root; }
	}

	public EngineTests() { Load("Empty"); }
	public void Dispose() { Load("Empty"); }

	[Fact]
	public void PulseScaleGrowsToTargetAndStopRestoresAwakeScale()
	{
		GameObject g = new GameObject("pulse");
		// z stays 2 while x and y reach 3, so the pulse scales only x and y.
		g.transform.localScale = new Vector3(2, 2, 2);
		PulseScale p = g.AddComponent<PulseScale>();
		p.targetPulseScale = 3;
		p.Pulse();
		EngineHost.RunFor(2);
		Assert.InRange(g.transform.localScale.x, 2.95f, 3f);
		Assert.InRange(g.transform.localScale.y, 2.95f, 3f);
		Assert.Equal(2f, g.transform.localScale.z);
		// StopPulse(false) goes back to the scale held at Awake and keeps the component;
		// StopPulse() with no argument removes it after one frame.
		p.StopPulse(false);
		EngineHost.RunFor(1);
		Assert.Equal(new Vector3(2, 2, 2), g.transform.localScale);
		p.StopPulse();
		EngineHost.Step(0.02f);
		Assert.True(g.GetComponent<PulseScale>() == null);
	}

	[Fact]
	public void LinearPathMoverGoesThroughThePointsThenCallsBack()
	{
		GameObject g = new GameObject("mover");
		bool done = false;
		// The path is 3 + 4 = 7 long at speed 10: at 0.2 s it has gone 2 (x≈2), at 0.5 s it has
		// gone 5 (x=3, y≈2), and by 0.7 s it ends, calls back and removes itself.
		g.AddComponent<LinearPathMover>().StartMotion(new[] { new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 4, 0) }, 10, false, () => done = true);
		EngineHost.RunFor(0.2f);
		Assert.InRange(g.transform.position.x, 1.9f, 2.1f);
		EngineHost.RunFor(0.3f);
		Assert.Equal(3f, g.transform.position.x, 3);
		Assert.InRange(g.transform.position.y, 1.5f, 2.5f);
		Assert.False(done);
		EngineHost.RunFor(0.5f);
		Assert.True(done);
		Assert.Equal(new Vector3(3, 4, 0), g.transform.position);
		Assert.True(g.GetComponent<LinearPathMover>() == null);
	}

	[Fact]
	public void GameClockWaitTakesLongerByThePauseAndAnnouncesIt()
	{
		List<bool> seen = new List<bool>();
		Action<bool> h = seen.Add;
		GameClock.OnPaused += h;
		bool done = false;
		// The 2 s wait counts only unpaused time: 1 s running, 1 s paused, then 0.8 s gives 1.8 s
		// (not done) and another 0.4 s gives 2.2 s (done).
		IEnumerator Wait() { yield return GameClock.WaitForSeconds(2); done = true; }
		new GameObject("clock").AddComponent<MonoBehaviour>().StartCoroutine(Wait());
		EngineHost.RunFor(1);
		GameClock.Paused = true;
		EngineHost.RunFor(1);
		GameClock.Paused = false;
		// The handler comes off the static event before the asserts, so later tests do not add to
		// this list.
		GameClock.OnPaused -= h;
		EngineHost.RunFor(0.8f);
		Assert.False(done);
		EngineHost.RunFor(0.4f);
		Assert.True(done);
		Assert.Equal(new[] { true, false }, seen);
	}

	[Fact]
	public void DispatcherRunsActionsFromAnotherThreadOnePerFrame()
	{
		Dispatcher d = Dispatcher.main;
		int mainThread = Environment.CurrentManagedThreadId;
		List<int> ran = new List<int>();
		// n copies i for the closure; each action records its index only when run on the test's
		// thread, otherwise -1.
		Thread t = new Thread(() => { for (int i = 0; i < 3; i++) { int n = i; d.dispatchAsync(() => ran.Add(Environment.CurrentManagedThreadId == mainThread ? n : -1)); } });
		t.Start();
		t.Join();
		// Nothing runs until a frame, and each step then runs exactly one queued action, in queue
		// order.
		Assert.Empty(ran);
		for (int i = 1; i <= 3; i++) { EngineHost.Step(0.02f); Assert.Equal(i, ran.Count); }
		Assert.Equal(new[] { 0, 1, 2 }, ran);
	}

	[Fact]
	public void MessengerHelperSurvivesSceneLoadAndClearsListenersWhenDisabled()
	{
		MessengerHelper m = MessengerHelper.main;
		Callback cb = () => { };
		Messenger.MarkAsPermanent("engineKeep");
		Messenger.AddListener("engineKeep", cb);
		Messenger.AddListener("engineTemp", cb);
		// The scene load must keep the helper as the same instance; disabling it then drops the
		// temporary listener and keeps the permanent one.
		Load("Empty");
		Assert.True(m != null);
		Assert.Same(m, MessengerHelper.main);
		m.enabled = false;
		Assert.False(Messenger.eventTable.ContainsKey("engineTemp"));
		Assert.True(Messenger.eventTable.ContainsKey("engineKeep"));
		// The static tables and the kept object are cleaned so later tests start without them.
		Messenger.RemoveListener("engineKeep", cb);
		Messenger.permanentMessages.Remove("engineKeep");
		UnityEngine.Object.DestroyImmediate(m.gameObject);
	}

	[Fact]
	public void ButtonInAViewCallsItsCloseHandlerOnClick()
	{
		ViewLoader.BuildFile(Path.Combine(Dir(), "close.json"), true);
		// Clicking the dialog's close button destroys the dialog once a frame has run.
		Assert.True(EngineHost.Click("dlg/close"));
		EngineHost.Step(0.02f);
		Assert.Null(EngineHost.Find("dlg"));
	}
}
