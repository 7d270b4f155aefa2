using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Trigger and reactor components on objects made as content makes them, driven by frames and the player's input, with
// the BehaviorController that ApplicationManager adds.
public class TriggerReactorTests : PlayerTest
{
	// The controller as ApplicationManager.Init adds it, and a camera at z -10 looking at the origin (1 unit ~ 166 px).
	static void Scene()
	{
		new GameObject("ApplicationManager").AddComponent<BehaviorController>();
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
	}

	static GameObject Box(string name, float y)
	{
		var go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.transform.position = new Vector3(0, y, 0);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	// Fires when the debug button "Fire!" is clicked.
	static FireTestTrigger Button(params FireReactorBase[] fires)
	{
		var trigger = Add<FireTestTrigger>(new GameObject("Fire Test"));
		trigger.fires.AddRange(fires);
		return trigger;
	}

	static void Click() { Player.ClickButton("Fire!"); Frames(1); }

	[Fact]
	public void GestureTriggersDriveTheirReactors()
	{
		Scene();
		var button = Box("Button", 0);
		var touch = Add<TouchTrigger>(button);
		touch.triggerObject = button;
		var rotate = Add<RotateReactor>(button);
		rotate.angles = new Vector3(0, 90, 0);
		touch.fires.Add(rotate);
		Player.Tap(540, 1500);
		Frames(3);
		Assert.Equal(0f, button.transform.eulerAngles.y, 2);
		Player.Tap(540, 960);
		Frames(3);
		Assert.Equal(90f, button.transform.eulerAngles.y, 2);

		var hint = new GameObject("Hint");
		var focus = Add<FocusUnfocusTrigger>(new GameObject("Focus"));
		focus.triggerObject = button;
		var hide = Add<EnableDisableObjectReactor>(focus.gameObject);
		hide.disableObjects.Add(hint);
		var show = Add<EnableDisableObjectReactor>(focus.gameObject);
		show.enableObjects.Add(hint);
		focus.fires.Add(hide);
		focus.unfocusReactors.Add(show);
		Frames(2);
		Assert.False(hint.activeSelf);
		button.transform.position = new Vector3(0, 8, 0);
		Frames(2);
		Assert.True(hint.activeSelf);

		// A right swipe passes a Horizontal mask and fails a Vertical one.
		var swipe = Add<SwipeTrigger>(new GameObject("Swipe"));
		swipe.direction = SwipeTriggerImpl.SwipeDirection.Vertical;
		var swiped = Add<EnableDisableObjectReactor>(swipe.gameObject);
		swiped.disableObjects.Add(hint);
		swipe.fires.Add(swiped);
		Player.Drag(new Vector2(100, 1800), new Vector2(700, 1800), 3);
		Frames(6);
		Assert.True(hint.activeSelf);
		swipe.direction = SwipeTriggerImpl.SwipeDirection.Horizontal;
		Player.Drag(new Vector2(100, 1800), new Vector2(700, 1800), 3);
		Frames(6);
		Assert.False(hint.activeSelf);

		// Press fires at once, release fires the release reactors after the hold time.
		var hold = Box("Hold", -3);
		var press = Add<TouchAndReleaseTrigger>(hold);
		press.triggerObject = hold;
		press.minHoldTime = 0.2f;
		var pressed = new GameObject("Pressed");
		var down = Add<EnableDisableObjectReactor>(hold);
		down.disableObjects.Add(pressed);
		var up = Add<EnableDisableObjectReactor>(hold);
		up.enableObjects.Add(pressed);
		press.fires.Add(down);
		press.releaseReactors.Add(up);
		Player.Drag(new Vector2(540, 460), new Vector2(540, 460), 9);
		Frames(5);
		Assert.False(pressed.activeSelf);
		Frames(6);
		Assert.True(pressed.activeSelf);

		// Each horizontal drag step of 25 px is clamped to 1 and scales by speed.
		var slider = Box("Slider", -5);
		var drag = Add<DragTrigger>(slider);
		drag.triggerObject = slider;
		var scale = Add<ScaleControlReactor>(slider);
		scale.speed = 0.1f;
		drag.controls.Add(scale);
		Player.Drag(new Vector2(540, 127), new Vector2(640, 127), 4);
		Frames(7);
		Assert.Equal(1.4f, slider.transform.localScale.x, 3);

		// A horizontal drag of the knob turns it by the screen movement after the first position.
		var knob = Box("Knob", 4);
		var dragObject = Add<DragObjectTrigger>(knob);
		dragObject.triggerObject = knob;
		var turn = Add<VectorRotationReactor>(knob);
		dragObject.controls.Add(turn);
		Player.Drag(new Vector2(540, 1627), new Vector2(640, 1627), 4);
		Frames(7);
		Assert.Equal(285f, knob.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void LifecycleAndTimeTriggersFire()
	{
		Scene();
		var intro = new GameObject("Intro");
		intro.SetActive(false);
		var start = Add<OnStartTrigger>(new GameObject("Start"));
		var enable = Add<EnableDisableObjectReactor>(start.gameObject);
		enable.enableObjects.Add(intro);
		start.fires.Add(enable);
		Frames(1);
		Assert.True(intro.activeSelf);

		// The timer fires at 0.5 s; disabling the switch resets it, so it fires again 0.5 s later.
		var dial = new GameObject("Dial");
		var timer = Add<TimerTrigger>(dial);
		var rotate = Add<RotateReactor>(dial);
		rotate.angles = new Vector3(0, 10, 0);
		timer.times.Add(0.5f);
		timer.fires.Add(rotate);
		var toggle = new GameObject("Switch");
		var disabled = Add<OnDisableTrigger>(toggle);
		var reset = Add<ResetTimerReactor>(toggle);
		reset.timer = timer;
		disabled.fires.Add(reset);
		Frames(20);
		Assert.Equal(10f, dial.transform.eulerAngles.y, 2);
		toggle.SetActive(false);
		Frames(10);
		Assert.Equal(10f, dial.transform.eulerAngles.y, 2);
		Frames(10);
		Assert.Equal(20f, dial.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void TransformReactorsMoveAndTurnTheirObjects()
	{
		Scene();
		var cube = new GameObject("Cube");
		var move = Add<PositionReactor>(cube);
		move.pos = new Vector3(1, 2, 3);
		move.duration = 0.5f;
		var spin = Add<ConstantRotationReactor>(cube);
		Button(move, spin);
		var stopper = new GameObject("Stopper");
		var stop = Add<StopConstantRotationReactor>(stopper);
		stop.constantRotationReactors.Add(spin);
		Add<OnDisableTrigger>(stopper).fires.Add(stop);
		Click();
		Frames(30);
		Assert.Equal(new Vector3(1, 2, 3), cube.transform.localPosition);
		Assert.InRange(cube.transform.eulerAngles.y, 87f, 93f);
		stopper.SetActive(false);
		float turned = cube.transform.eulerAngles.y;
		Frames(5);
		Assert.Equal(turned, cube.transform.eulerAngles.y);
	}

	[Fact]
	public void ObjectAndMaterialReactorsCloneDestroyAndColour()
	{
		Scene();
		var field = new GameObject("Field");
		var rock = new GameObject("Rock");
		rock.transform.parent = field.transform;
		var old = new GameObject("Old");
		var paint = new GameObject("Paint");
		Add<MeshRenderer>(paint).material = new Material(Shader.Find("Diffuse"));
		var reactors = new GameObject("Reactors");
		var clone = Add<CloneObjectReactor>(reactors);
		clone.originalObject = rock;
		clone.suffix = "a";
		var destroy = Add<DestroyObjectReactor>(reactors);
		destroy.objectsToDestroy.Add(old);
		var colour = Add<SetMaterialColorReactor>(paint);
		colour.r = 255;
		Button(clone, destroy, colour);
		Click();
		Frames(1);
		Assert.NotNull(GameObject.Find("Field/DCPFX_Rock_a_1"));
		Assert.True(old == null);
		Assert.Equal(Color.red, paint.GetComponent<Renderer>().material.GetColor("_Color"));
	}

	[Fact]
	public void AnimationAndAudioReactorsPlayTheirClips()
	{
		Scene();
		var figure = new GameObject("Figure");
		var animation = Add<Animation>(figure);
		var wave = new AnimationClip { name = "wave", length = 2f };
		animation.AddClip(wave, "wave");
		Add<AudioSource>(figure);
		var play = Add<AnimationReactor>(figure);
		play.clip = wave;
		play.speed = 1;
		var sound = Add<AudioSourcePlayClipReactor>(figure);
		sound.clip = new AudioClip { name = "hello", length = 2f };
		Button(play, sound);
		Click();
		Frames(3);
		Assert.True(animation.IsPlaying("wave"));
		Assert.Equal(1f, animation["wave"].speed);
		Assert.True(figure.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("hello", figure.GetComponent<AudioSource>().clip.name);
	}

	[Fact]
	public void FlowReactorsSequenceDelayAndCount()
	{
		Scene();
		var lamp = new GameObject("Lamp");
		var logic = new GameObject("Logic");
		var off = Add<EnableDisableObjectReactor>(logic);
		off.disableObjects.Add(lamp);
		var on = Add<EnableDisableObjectReactor>(logic);
		on.enableObjects.Add(lamp);
		var sequence = Add<SequenceReactor>(logic);
		sequence.fires.AddRange(new FireReactorBase[] { off, on });
		var count = Add<IntLogic>(logic);
		var one = Add<IntLogic>(logic);
		one.SetValue(1);
		var add = Add<NumericalLogicModifyReactor>(logic);
		add.firstValue = count;
		add.secondValue = one;
		var delay = Add<TimedDelayReactor>(logic);
		delay.times.Add(0.3f);
		delay.fires.Add(add);
		Button(sequence, delay);
		Click();
		Assert.False(lamp.activeSelf);
		Frames(5);
		Assert.Equal(0, count.GetIntValue());
		Frames(6);
		Assert.Equal(1, count.GetIntValue());
		Click();
		Assert.True(lamp.activeSelf);
		Frames(11);
		Assert.Equal(2, count.GetIntValue());
	}

	class ExperienceReactor : IExperienceReactor
	{
		public readonly List<string> calls = new List<string>();
		public void Redirect(string redirectUrl, string experienceId) { calls.Add("redirect " + redirectUrl + " " + experienceId); }
		public void ChangeChapterIndex(int index) { calls.Add("chapter " + index); }
		public void Back() { }
		public bool CanGoBack() { return false; }
		public void OpenWebview(string url, string experienceId) { calls.Add("web " + url + " " + experienceId); }
		public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, AExperience experience, bool usingScreenshot) { }
		public bool IsChapterReady(int index) { return true; }
	}

	[Fact]
	public void AppReactorsReachTheTargetThroughTheExperienceHandler()
	{
		Scene();
		var experience = new GameObject("Experience");
		var content = new GameObject("Content");
		content.transform.parent = experience.transform;
		var redirect = Add<Redirect>(content);
		var chapter = Add<ChangeChapterReactor>(content);
		chapter.chapterNumber = 3;
		var web = Add<OpenWebviewReactor>(content);
		web.url = "http://example.com/page";
		var shot = Add<TakeScreenshotReactor>(content);
		var debug = Add<ShowDebugMenuReactor>(content);
		var target = new ExperienceReactor();
		Add<ExperienceHandler>(experience).Init(new ARExperience(null, null, null, null, null, "Chapter::2") { id = "exp1" }, target, null, null, null, null);
		Button(redirect, chapter, web, shot, debug);
		Click();
		Assert.Equal(new[] { "redirect Chapter::2 exp1", "chapter 2", "web http://example.com/page exp1" }, target.calls);
		Assert.True(FramesUntil(() => TakeScreenshotReactorImpl.lastScreenshotPath != null && TakeScreenshotReactorImpl.lastScreenshotPath.StartsWith(DataFolder)));
		Assert.True(File.Exists(TakeScreenshotReactorImpl.lastScreenshotPath));
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY));
	}

	[Fact]
	public void AutoBehavioursFollowPauseAndReset()
	{
		Scene();
		var leader = new GameObject("Leader");
		var follower = new GameObject("Follower");
		follower.transform.position = new Vector3(0, 1, 0);
		Add<FollowObjectBehavior>(follower).objToFollow = leader;
		var animation = Add<Animation>(follower);
		animation.AddClip(new AnimationClip { name = "idle", length = 5f }, "idle");
		animation.Play("idle");
		Frames(1);
		leader.transform.position = new Vector3(5, 0, 0);
		Frames(1);
		Assert.Equal(new Vector3(5, 1, 0), follower.transform.position);

		BehaviorController.Alive = false;
		leader.transform.position = Vector3.zero;
		Frames(2);
		Assert.Equal(new Vector3(5, 1, 0), follower.transform.position);
		Assert.Equal(0f, animation["idle"].speed);
		// Resuming activates the behaviour again, which takes the offset it finds then.
		BehaviorController.Alive = true;
		leader.transform.position = new Vector3(1, 0, 0);
		Frames(1);
		Assert.Equal(new Vector3(6, 1, 0), follower.transform.position);
		Assert.Equal(1f, animation["idle"].speed);

		var lamp = new GameObject("Lamp");
		var off = Add<EnableDisableObjectReactor>(follower);
		off.disableObjects.Add(lamp);
		var on = Add<EnableDisableObjectReactor>(follower);
		on.enableObjects.Add(lamp);
		var sequence = Add<SequenceReactor>(follower);
		sequence.fires.AddRange(new FireReactorBase[] { off, on });
		Frames(1);
		sequence.Fire();
		BehaviorController.ResetChildren(follower);
		sequence.Fire();
		Assert.False(lamp.activeSelf);
	}
}
