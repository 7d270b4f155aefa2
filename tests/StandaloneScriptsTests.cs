/*
 * None of these tests calls StartApp: each builds its own GameObjects on the freshly launched
 * player and steps frames with Player.Frame or Frames, so engine time, animation events and
 * per-frame polling advance for the one script under test.
 */
using System.Collections.Generic;
using UI.AppMenu.ArMenu;
using UI.AppMenu.Intro;
using UnityEngine;
using Utilities;
using Xunit;

// Scripts that stand on the engine alone, driven through the player loop.
public class StandaloneScriptsTests : PlayerTest
{
	[Fact]
	public void AnimationHelperHandsTheEventParameterToItsDelegate()
	{
		var go = new GameObject("Logo");
		var helper = go.AddComponent<AnimationHelper>();
		var animation = go.AddComponent<Animation>();
		var clip = new AnimationClip { name = "intro", length = 0.5f };
		animation.AddClip(clip, "intro");
		var received = new List<string>();
		// At 30 frames a second, ten frames reach 0.333 s, short of the event's 0.4 s; three more
		// reach 0.433 s, so the delegate runs once with the parameter "finished".
		helper.AddAnimationEvent(clip, 0.4f, p => received.Add(p), "finished");

		animation.Play("intro");
		Frames(10);
		Assert.Empty(received);
		Frames(3);
		Assert.Equal(new[] { "finished" }, received);
	}

	[Fact]
	public void TimedDelayFinishesAfterItsLength()
	{
		var delay = new TimedDelay(0.5f);
		// Fourteen frames of 1/30 s are 0.467 s, under the 0.5 s length, and delta is elapsed over
		// length: 0.467 / 0.5 = 14/15. The fifteenth frame reaches 0.5 s and finishes it.
		for (int i = 0; i < 14; i++) { Player.Frame(1f / 30f); delay.Update(); }
		Assert.False(delay.finished);
		Assert.Equal(14f / 15f, delay.delta, 3);
		Player.Frame(1f / 30f);
		delay.Update();
		Assert.True(delay.finished);
		delay.Reset();
		Assert.Equal(0f, delay.delta);
	}

	[Fact]
	public void ChapterBenchTestShowsOnlyTheCurrentChapter()
	{
		var bench = new GameObject("Bench").AddComponent<ChapterBenchTest>();
		var chapter1 = new GameObject("Chapter1");
		var chapter2 = new GameObject("Chapter2");
		chapter1.transform.parent = bench.transform;
		chapter2.transform.parent = bench.transform;
		chapter2.SetActive(false);

		// Chapter numbers count the children from one: chapter 2 is activated and the first child
		// hidden; chapter 3 has no child, so both end hidden while the number is still kept.
		bench.CurrentChapter = 2;
		Assert.False(chapter1.activeSelf);
		Assert.True(chapter2.activeSelf);
		bench.CurrentChapter = 3;
		Assert.False(chapter2.activeSelf);
		Assert.Equal(3, bench.CurrentChapter);
	}

	[Fact]
	public void TierButtonForwardsItsClickToTheIntroSetter()
	{
		var target = new GameObject("Skip Intro");
		target.AddComponent<ShownIntroButtonSetter>();
		var button = new GameObject("Tier Button").AddComponent<TierButtonForwardEvents>();
		// The target field is private, so reflection sets it; the forwarded OnClick makes the
		// setter on the target store showedIntro as 1.
		typeof(TierButtonForwardEvents).GetField("target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(button, target);

		button.SendMessage("OnClick");
		Assert.Equal(1, PlayerPrefs.GetInt("showedIntro", 0));
	}

	[Fact]
	public void ScreenOrientationWatcherReportsEachChange()
	{
		new GameObject("Watchers").AddComponent<ScreenOrientationWatcher>();
		var seen = new List<ScreenOrientation>();
		ScreenOrientationWatcher.Register(seen.Add);
		Screen.orientation = ScreenOrientation.Portrait;
		// Two frames after each change give the watcher's per-frame check time to notice it, so
		// the two values arrive in the order they were set.
		Frames(2);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Frames(2);
		Assert.Equal(new[] { ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft }, seen);
		Assert.Equal(ScreenOrientation.LandscapeLeft, ScreenOrientationWatcher.Current);
	}

	[Fact]
	public void GUIColorChangeRestoresTheColoursItChanged()
	{
		GUI.color = Color.white;
		GUI.contentColor = Color.white;
		using (new GUIColorChange(Color.red, Color.green))
		{
			Assert.Equal(Color.red, GUI.backgroundColor);
			Assert.Equal(Color.green, GUI.contentColor);
		}
		Assert.Equal(Color.white, GUI.contentColor);
	}

	[Fact]
	public void TreeCommunicatorSharesOneHolderPerTargetAndKey()
	{
		var communicator = new GameObject("Tree").AddComponent<TreeCommunicator>();
		ObjectHolder holder = communicator.GetRef("tree", "score");
		holder.Obj = 5;
		Assert.Equal(5, communicator.GetRef("tree", "score").Obj);
		Assert.NotSame(holder, communicator.GetRef("other", "score"));
	}
}
