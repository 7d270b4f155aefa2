/*
 * Each test builds a small scene of plain GameObjects carrying trigger, reactor and behaviour
 * components, and sets their fields as content would. It then runs frames, taps, drags, pinches or
 * clicks the debug button through Player, and asserts what changed: transforms, active flags,
 * materials, animations, logic values or PlayerPrefs. Triggers hold lists of fire reactors, or of
 * control reactors that take a float, so most checks chain a trigger to a reactor that acts on an
 * object the test can read back. Lamp and Out turn any fire into a switch the test can observe,
 * and Button with Click lets one click fire a whole list of reactors. Scene runs first in every
 * test except AppReactorsChangeTheRunningAppsMenuAndLocation, which starts the app itself.
 */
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
		// The controller goes on an object named ApplicationManager. Tagging the camera MainCamera
		// is what lets Camera.main return it, and the fitting test hands Camera.main to its
		// reactor.
		new GameObject("ApplicationManager").AddComponent<BehaviorController>();
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		// At z -10, looking down +z, the tests treat (540, 960) as the origin's screen point: a
		// tap there hits a box at y 0, and each unit of height moves about 166 px up or down the
		// screen.
		camera.transform.position = new Vector3(0, 0, -10);
	}

	static GameObject Box(string name, float y)
	{
		// Only y is set, so each box sits straight above or below the origin, at y × 166 px from
		// 960 on screen. The BoxCollider gives the touch and drag triggers a surface to hit.
		var go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.transform.position = new Vector3(0, y, 0);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	// Fires when the debug button "Fire!" is clicked.
	static FireTestTrigger Button(params FireReactorBase[] fires)
	{
		// The trigger gets an object of its own, so the reactors it fires may live anywhere.
		// Clicking the button fires every reactor passed in.
		var trigger = Add<FireTestTrigger>(new GameObject("Fire Test"));
		trigger.fires.AddRange(fires);
		return trigger;
	}

	/// <summary>
	/// The one frame lets the fired reactors act before the caller asserts.
	/// </summary>
	static void Click() { Player.ClickButton("Fire!"); Frames(1); }

	// A reactor that switches off a lamp of its own: the lamp is out once it fired.
	static EnableDisableObjectReactor Lamp(string name)
	{
		// A new GameObject starts active, so the lamp stays lit until this reactor runs. Out
		// reading true therefore proves that the reactor fired at least once.
		var off = Add<EnableDisableObjectReactor>(new GameObject(name + " Switch"));
		off.disableObjects.Add(new GameObject(name));
		return off;
	}

	static bool Out(EnableDisableObjectReactor lamp) { return !lamp.disableObjects[0].activeSelf; }

	// Content sets a component's fields before its Awake: added on an inactive object, set, then activated.
	static T Built<T>(string name, System.Action<T> set) where T : Component
	{
		var go = new GameObject(name);
		// On an inactive object AddComponent defers Awake, so set runs first. SetActive(true) then
		// calls Awake and OnEnable with the fields filled in, which is why an OnEnableTrigger
		// built this way fires before Built returns.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		// The parent is set before the component is added, so the component starts out already in
		// its place in the hierarchy.
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Computed directions and positions carry float error, so any distance under 0.001 counts as
	/// equal. The failure message shows both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	static string Logged(System.Action action)
	{
		var log = new StringWriter();
		var console = System.Console.Out;
		// Output written during action goes to the StringWriter. The finally block puts the old
		// writer back even if action throws, so later output reaches the console again.
		System.Console.SetOut(log);
		try { action(); } finally { System.Console.SetOut(console); }
		return log.ToString();
	}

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
		// y 1500 is 540 px, over 3 units, above the box, so this tap misses and the angle stays 0.
		// The tap at 960 hits the box, and the RotateReactor turns it to 90.
		Player.Tap(540, 1500);
		Frames(3);
		Assert.Equal(0f, button.transform.eulerAngles.y, 2);
		Player.Tap(540, 960);
		Frames(3);
		Assert.Equal(90f, button.transform.eulerAngles.y, 2);

		var hint = new GameObject("Hint");
		// The focus trigger watches the button without being on it. Two frames with the button in
		// view fire hide. Moving the button to y 8 puts it about 1330 px above 960, more than the
		// 960 px above the centre, and that fires the unfocus list, which shows the hint again.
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
		// The drag goes 600 px right in 3 steps at y 1800, where no box is. A Vertical mask
		// ignores it, so the hint stays shown.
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
		// The drag starts and ends at one point, so the pointer only holds on the Hold box: y 460
		// is 500 px below 960, about 3 units. After five frames the press has fired. Six more
		// frames let the release fire up.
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
		// 100 px in 4 steps is 25 px a step, at y 127, about 5 units below 960, on the slider.
		// Each step clamps to 1 and adds 1 × 0.1, so scale x goes 1, 1.1, 1.2, 1.3, 1.4.
		Player.Drag(new Vector2(540, 127), new Vector2(640, 127), 4);
		Frames(7);
		Assert.Equal(1.4f, slider.transform.localScale.x, 3);

		// A horizontal drag of the knob turns it by the screen movement after the first position.
		var knob = Box("Knob", 4);
		var dragObject = Add<DragObjectTrigger>(knob);
		dragObject.triggerObject = knob;
		var turn = Add<VectorRotationReactor>(knob);
		dragObject.controls.Add(turn);
		// y 1627 is about 4 units above 960, on the knob. The first position only sets the start,
		// so three 25 px moves make 75; the knob turns to -75 degrees, which eulerAngles reads as
		// 285.
		Player.Drag(new Vector2(540, 1627), new Vector2(640, 1627), 4);
		Frames(7);
		Assert.Equal(285f, knob.transform.eulerAngles.y, 2);

		// The test trigger sends each step's move (25 px; none on release): the rotation follows its change.
		var dial = new GameObject("Dial");
		Add<VectorControlTestTrigger>(dial).controls.Add(Add<VectorRotationReactor>(dial));
		// The dial has no collider and the drag passes no box, because this test trigger needs no
		// hit. The end angle of 25 equals a single step's value.
		Player.Drag(new Vector2(100, 300), new Vector2(200, 300), 4);
		Frames(7);
		Assert.Equal(25f, dial.transform.eulerAngles.y, 2);

		// Two fingers spreading 50 px a frame: each change is clamped to 1.
		var pinch = Add<PinchTrigger>(new GameObject("Pinch"));
		var grow = Add<ScaleControlReactor>(pinch.gameObject);
		grow.speed = 0.1f;
		pinch.controls.Add(grow);
		// The two fingers start 100 px apart and end 300 px apart after 4 frames. Four clamped
		// changes of 1 × speed 0.1 on a scale of 1 give 1.4, as with the slider.
		Player.Pinch(new Vector2(540, 300), 100, 300, 4);
		Frames(7);
		Assert.Equal(1.4f, pinch.transform.localScale.x, 3);
	}

	[Fact]
	public void LifecycleAndTimeTriggersFire()
	{
		Scene();
		var intro = new GameObject("Intro");
		// Intro starts inactive, so only the OnStartTrigger's enable reactor can switch it on, and
		// that happens within the first frame.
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
		// Within 20 frames the 0.5 s entry has fired once, giving one turn of 10 degrees.
		Frames(20);
		Assert.Equal(10f, dial.transform.eulerAngles.y, 2);
		// Disabling the switch fires its OnDisableTrigger, whose ResetTimerReactor restarts the
		// timer. Ten frames later 0.5 s has not yet passed; twenty frames later it has, and the
		// entry has fired a second time.
		toggle.SetActive(false);
		Frames(10);
		Assert.Equal(10f, dial.transform.eulerAngles.y, 2);
		Frames(10);
		Assert.Equal(20f, dial.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void StateEventAndMessageTriggersFire()
	{
		Scene();
		var activated = Lamp("Activated");
		// Each trigger sits on its own object and switches off a lamp of its own, so one run of
		// frames checks several triggers at once.
		Add<OnActivateTrigger>(new GameObject("Activate")).fires.Add(activated);
		var doomed = Lamp("Doomed");
		var destroyed = Add<OnDestroyTrigger>(new GameObject("Destroy"));
		destroyed.fires.Add(doomed);
		var begun = Lamp("Begun");
		var ended = Lamp("Ended");
		var persist = Add<OnPersistTrigger>(new GameObject("Persist"));
		persist.fires.Add(begun);
		persist.endReactors.Add(ended);
		Add<Utilities.DeviceOrientationWatcher>(new GameObject("Orientation"));
		var portrait = Lamp("Portrait");
		var turn = Add<OrientationChangeTrigger>(new GameObject("Turn"));
		turn.orientations.Add(DeviceOrientation.Portrait);
		turn.fires.Add(portrait);
		var near = Lamp("Near");
		var visitor = new GameObject("Visitor");
		// Visitor starts 5 units from the Distance object at the origin, above the target of 2, so
		// GoesBelow has nothing to fire until it moves.
		visitor.transform.position = new Vector3(5, 0, 0);
		var distance = Add<OnDistanceTrigger>(new GameObject("Distance"));
		distance.from = distance.transform;
		distance.to = visitor.transform;
		distance.targetDistance = 2;
		distance.equality = OnDistanceTriggerImpl.Equality.GoesBelow;
		distance.fires.Add(near);
		var shown = Lamp("Shown");
		var hidden = Lamp("Hidden");
		var screen = Add<MeshRenderer>(new GameObject("Screen"));
		screen.enabled = false;
		// Built sets render and both lists before Awake, with the screen's renderer off, so shown
		// stays lit until the renderer is turned on.
		Built<RenderStateTrigger>("Render", t => { t.render = screen; t.fires.Add(shown); t.reactorsOnDisable.Add(hidden); });
		Frames(2);
		// After two frames, activation and the Portrait orientation have fired. The hidden screen
		// and the distant visitor have not.
		Assert.True(Out(activated) && Out(portrait));
		Assert.False(Out(shown) || Out(near));
		var enabled = Lamp("Enabled");
		Built<OnEnableTrigger>("Enable", t => t.fires.Add(enabled));
		// No frame is needed, because Built's activation runs OnEnable during the call.
		Assert.True(Out(enabled));
		// Destroy takes effect at the end of a frame, so the OnDestroyTrigger's lamp is checked
		// only after the Frames(1) below.
		Object.Destroy(destroyed.gameObject);
		// As AExperience tells its content that it persists and no longer does.
		persist.gameObject.BroadcastMessage("BeginPersist");
		persist.gameObject.BroadcastMessage("EndPersist");
		screen.enabled = true;
		// At distance 1 the visitor is below 2, and the screen's renderer is on, so both triggers
		// fire in the next frame.
		visitor.transform.position = new Vector3(1, 0, 0);
		Frames(1);
		Assert.True(Out(doomed) && Out(begun) && Out(ended) && Out(shown) && Out(near));
		screen.enabled = false;
		Frames(1);
		Assert.True(Out(hidden));

		// The function event at 0.5 s and the trigger's own end event at 1 s of the clip.
		var figure = new GameObject("Figure");
		var animation = Add<Animation>(figure);
		var wave = new AnimationClip { name = "wave", length = 2f };
		// Animation events call the named method on the figure's components. The
		// AnimationEventFunctionTrigger on the figure answers FireEventFunction at 0.5 s into the
		// 2 s clip.
		wave.AddEvent(new AnimationEvent { functionName = "FireEventFunction", time = 0.5f });
		animation.AddClip(wave, "wave");
		var cue = Lamp("Cue");
		var finished = Lamp("Finished");
		Add<AnimationEventFunctionTrigger>(figure).fires.Add(cue);
		var end = Add<AnimationEventTrigger>(figure);
		end.animationClip = wave;
		end.fires.Add(finished);
		// One frame first lets both triggers start before the clip plays.
		Frames(1);
		animation.Play("wave");
		Frames(20);
		Assert.True(Out(cue));
		// The 20 frames reach the function event but not the trigger's end event; the 15 after
		// them do.
		Assert.False(Out(finished));
		Frames(15);
		Assert.True(Out(finished));

		// The engine runs no physics: the test sends the contact message it would send. Only names with the prefix count.
		var gate = Box("Gate", 20);
		var contact = Add<CollisionDetectionTrigger>(gate);
		contact.collisionDetectionMethod = CollisionDetectionTriggerImpl.CollisionType.OnTriggerEnter;
		contact.prefixSearch = "Ball";
		var scored = Lamp("Scored");
		contact.fires.Add(scored);
		// SendMessage calls OnTriggerEnter at once, so no frame is needed. Rock lacks the Ball
		// prefix and leaves the lamp lit; Ball 1 has it.
		gate.SendMessage("OnTriggerEnter", Box("Rock", 30).GetComponent<Collider>());
		Assert.False(Out(scored));
		gate.SendMessage("OnTriggerEnter", Box("Ball 1", 30).GetComponent<Collider>());
		Assert.True(Out(scored));

		// The super timer fires at 0.5 s and again 0.5 s after its reset; the button also sends a message to its receiver.
		var dial = new GameObject("Dial");
		var rotate = Add<RotateReactor>(dial);
		rotate.angles = new Vector3(0, 10, 0);
		var timer = Add<SuperTimerTrigger>(dial);
		// There is one entry: at 0.5 s, fire the 10-degree rotate.
		timer.TimesAndFireLists = new List<SuperTimerTriggerImpl.timeAndFireList> { new SuperTimerTriggerImpl.timeAndFireList { time = 0.5f, fires = new List<FireReactorBase> { rotate } } };
		var reset = Add<ResetSuperTimerReactor>(dial);
		reset.SuperTimers = new List<SuperTimerTriggerImpl> { timer };
		var opened = Lamp("Opened");
		var receiver = Add<ReceiveMessageTrigger>(new GameObject("Receiver"));
		receiver.messageID = "open";
		receiver.fires.Add(opened);
		var send = Add<SendMessageReactor>(new GameObject("Sender"));
		send.messageID = "open";
		// The button both resets the super timer and sends open. The receiver with the same
		// messageID has fired by the time Click returns.
		Button(reset, send);
		Frames(20);
		Assert.Equal(10f, dial.transform.eulerAngles.y, 2);
		Click();
		Assert.True(Out(opened));
		Frames(20);
		// Twenty frames after the reset, the 0.5 s entry has run again, so the dial shows 20
		// degrees in all.
		Assert.Equal(20f, dial.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void TransformReactorsMoveAndTurnTheirObjects()
	{
		Scene();
		var cube = new GameObject("Cube");
		var move = Add<PositionReactor>(cube);
		move.pos = new Vector3(1, 2, 3);
		// The move to (1, 2, 3) takes 0.5 s and is complete after 30 frames. The constant
		// rotation's angle is only checked to a band around 90.
		move.duration = 0.5f;
		var spin = Add<ConstantRotationReactor>(cube);
		Button(move, spin);
		var stopper = new GameObject("Stopper");
		var stop = Add<StopConstantRotationReactor>(stopper);
		stop.constantRotationReactors.Add(spin);
		// The stop reactor fires from the stopper's OnDisableTrigger, so SetActive(false) halts
		// the spin, and five frames later the angle is unchanged.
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
	public void TransformReactorsSetParentFitAndDrag()
	{
		Scene();
		var arm = new GameObject("Arm");
		var set = Add<SetRotationReactor>(arm);
		set.angles = new Vector3(0, 45, 0);
		var wheel = new GameObject("Wheel");
		var reset = Add<RotationResetReactor>(wheel);
		reset.instant = true;
		var spin = Add<RotationControlReactor>(wheel);
		var drum = new GameObject("Drum");
		var punch = Add<PunchScaleReactor>(drum);
		punch.scale = Vector3.one;
		punch.duration = 0.5f;
		var stand = new GameObject("Stand");
		// No variable keeps Loose, so ReparentByNameReactor has to find it by its name.
		new GameObject("Loose");
		var reparent = Add<ReparentReactor>(stand);
		reparent.toReparent = arm.transform;
		reparent.newParent = stand.transform;
		reparent.effectLocalPosition = true;
		reparent.localPosition = Vector3.up;
		var byName = Add<ReparentByNameReactor>(stand);
		byName.objectName = "Loose";
		byName.newParent = stand.transform;
		var slide = Add<PositionControlReactor>(stand);
		slide.axis = PositionControlReactorImpl.AxisName.X;
		slide.speed = 2;
		var controls = Add<FireToControlReactor>(stand);
		controls.controls = new List<ControlReactorBase> { slide, spin };
		// Values pair with controls by position. 0.5 goes to the slide, whose speed of 2 moves the
		// stand to x 1, and 30 goes to the wheel's rotation control.
		controls.values = new List<float> { 0.5f, 30f };
		var poster = new GameObject("Poster");
		Add<MeshFilter>(poster).sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(2, 1, 0)) };
		var fit = Add<MeshToCameraViewReactor>(poster);
		fit.camera = Camera.main;
		Button(set, reset, punch, reparent, byName, controls, fit);
		Frames(1);
		// The wheel is turned to 70 after one frame, yet after the click it reads 30: the instant
		// reset and the control's 30 leave nothing of the 70.
		wheel.transform.rotation = Quaternion.Euler(0, 70, 0);
		Click();
		Assert.Equal(45f, arm.transform.eulerAngles.y, 2);
		Assert.Equal(stand.transform, arm.transform.parent);
		Assert.Equal(Vector3.up, arm.transform.localPosition);
		Assert.Equal(stand.transform, GameObject.Find("Loose").transform.parent);
		Assert.Equal(1f, stand.transform.position.x, 3);
		Assert.Equal(30f, wheel.transform.eulerAngles.y, 2);
		// Fitted to the camera's width 0.4 in front of it (near plane 0.3 + 0.1).
		Assert.Equal(-9.6f, poster.transform.position.z, 3);
		Assert.Equal(0.2598f, poster.transform.localScale.x, 3);
		Frames(1);
		// The punch runs as an iTween component, which is there within a frame of the click and
		// gone once its 0.5 s is over, with the scale back at one.
		Assert.NotNull(drum.GetComponent<iTween>());
		Frames(20);
		Assert.Null(drum.GetComponent<iTween>());
		Assert.Equal(Vector3.one, drum.transform.localScale);

		// Dragging the crate 166 px right moves it 1 unit; letting go makes it dynamic again.
		var crate = Box("Crate", 0);
		var body = Add<Rigidbody>(crate);
		var grab = Add<DragObjectTrigger>(crate);
		grab.triggerObject = crate;
		var drop = Add<DragAndDropReactor>(crate);
		drop.x = true;
		drop.movementSpeed = 100;
		grab.controls.Add(drop);
		Frames(1);
		// The drag starts at (540, 960), on the crate at the origin. 166 px right is about one
		// unit, and the check only asks for one decimal place.
		Player.Drag(new Vector2(540, 960), new Vector2(706, 960), 4);
		Frames(7);
		Assert.Equal(1f, crate.transform.position.x, 1);
		Assert.False(body.isKinematic);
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
		// The clone lands beside the original under Field and is named DCPFX_, the original's
		// name, the suffix and 1, giving DCPFX_Rock_a_1.
		clone.suffix = "a";
		var destroy = Add<DestroyObjectReactor>(reactors);
		destroy.objectsToDestroy.Add(old);
		var colour = Add<SetMaterialColorReactor>(paint);
		// Only r is set, to 255, and the colour reads back as Color.red, so the reactor takes
		// channels on a 0 to 255 scale.
		colour.r = 255;
		Button(clone, destroy, colour);
		Click();
		Frames(1);
		Assert.NotNull(GameObject.Find("Field/DCPFX_Rock_a_1"));
		// old == null uses Unity's check for a destroyed object, and the frame after Click lets
		// the deferred destroy happen.
		Assert.True(old == null);
		Assert.Equal(Color.red, paint.GetComponent<Renderer>().material.GetColor("_Color"));
	}

	[Fact]
	public void ObjectAndMaterialReactorsSwitchIterateAndFade()
	{
		Scene();
		var content = new GameObject("Content");
		// Every object the reactors act on is a child of Content, which sits under an Experience
		// object, and that includes the Star 1 and DCPFX_Rock_a_1 names matched by prefix and
		// suffix.
		content.transform.parent = new GameObject("Experience").transform;
		var star = Child<Transform>(content, "Star 1").gameObject;
		var rock = Child<Transform>(content, "DCPFX_Rock_a_1").gameObject;
		var stage = Child<Transform>(content, "Stage").gameObject;
		var byPrefix = Add<EnableDisableObjectByPrefixReactor>(stage);
		byPrefix.disableObjectsByPrefix.Add("Star");
		var bulb = Child<MeshRenderer>(content, "Bulb");
		var renderers = Add<EnableDisableRendererReactor>(stage);
		renderers.disableRenderers.Add(bulb);
		var wall = Child<BoxCollider>(content, "Wall");
		var colliders = Add<EnableDisableCollidersReactor>(stage);
		colliders.disableColliders.Add(wall);
		var looker = Child<LookAtObjectBehavior>(content, "Looker");
		var components = Add<EnableDisableComponentReactor>(stage);
		components.disableComponents.Add(looker);
		var watcher = Child<LookAtObjectBehavior>(content, "Watcher");
		var behaviors = Add<EnableDisableBehaviorReactor>(stage);
		behaviors.disableBehaviors.Add(watcher);
		var slide = Child<Transform>(content, "Slide 1").gameObject;
		// Slide 1 and Slide 2 both start inactive. After one fire only Slide 1 is active, so the
		// iteration starts at the list's first entry.
		slide.SetActive(false);
		var iterate = Add<ObjectIterationReactor>(stage);
		iterate.objectsIterated.AddRange(new[] { slide, Child<Transform>(content, "Slide 2").gameObject });
		iterate.objectsIterated[1].SetActive(false);
		var body = Child<Rigidbody>(content, "Body");
		var kinematic = Add<SetKinematicReactor>(stage);
		kinematic.target = body.gameObject;
		kinematic.activateKinematic = true;
		var destroy = Add<DestroyObjectBySuffixReactor>(stage);
		// The suffix a matches DCPFX_Rock_a_1, which has been destroyed by the end of the twenty
		// frames.
		destroy.destroyObjectsBySuffixes.Add("a");
		var paint = Child<MeshRenderer>(content, "Paint");
		var gold = new Material(Shader.Find("Diffuse")) { name = "Gold" };
		var material = Add<ChangeMaterialReactor>(stage);
		material.objects = new[] { paint.gameObject };
		material.materials = new[] { gold };
		var canvas = Child<MeshRenderer>(content, "Canvas");
		canvas.material = new Material(Shader.Find("Diffuse"));
		var picture = new Texture2D(2, 2);
		var texture = Add<ChangeTextureReactor>(stage);
		texture.objects = new[] { canvas.gameObject };
		texture.textures = new Texture[] { picture };
		var ghost = Child<MeshRenderer>(content, "Ghost");
		var fade = Add<FadeReactor>(ghost.gameObject);
		fade.material = new Material(Shader.Find("Diffuse"));
		fade.fadeTime = 0.5f;
		var fog = Add<FadeControlReactor>(stage);
		fog.material = new Material(Shader.Find("Diffuse"));
		var toControl = Add<FireToControlReactor>(stage);
		toControl.controls = new List<ControlReactorBase> { fog };
		// FireToControlReactor passes 0.25 to the fade control, and the material's alpha then
		// reads 0.75, which is 1 minus the value.
		toControl.values = new List<float> { 0.25f };
		var glow = Child<MeshRenderer>(content, "Glow");
		glow.material = new Material(Shader.Find("Diffuse"));
		var superFade = Add<SuperFadeReactor>(glow.gameObject);
		// Fade and super fade each run 0.5 s, which the twenty frames after the click cover,
		// leaving alpha at 0.
		superFade.fadeTime = 0.5f;
		superFade.affectAlpha = true;
		var picker = Child<ColorPickerBehavior>(content, "Picker");
		picker.colorSourceTexture = new Texture2D(2, 2);
		picker.targetMaterial = new Material(Shader.Find("Diffuse")) { color = Color.red };
		var shirt = Child<MeshRenderer>(content, "Shirt");
		var inherit = Add<InheritColorPickerMaterialReactor>(shirt.gameObject);
		inherit.colorPicker = picker;
		Button(byPrefix, renderers, colliders, components, behaviors, iterate, kinematic, destroy, material, texture, fade, toControl, superFade, inherit);
		// One frame lets every component start before the single click fires all fourteen
		// reactors.
		Frames(1);
		Click();
		Frames(20);
		Assert.False(star.activeSelf || bulb.enabled || wall.enabled || looker.enabled || watcher.Alive);
		Assert.True(slide.activeSelf && !iterate.objectsIterated[1].activeSelf && body.isKinematic && rock == null);
		Assert.Same(gold, paint.sharedMaterial);
		Assert.Same(picture, canvas.material.mainTexture);
		Assert.Equal(0f, fade.material.color.a);
		Assert.Equal(0.75f, fog.material.color.a);
		Assert.Equal(0f, glow.material.GetColor("_Color").a);
		// The shirt takes on the red of the picker's target material.
		Assert.Equal(Color.red, shirt.material.color);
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
		// Both reactors act on the figure's own Animation and AudioSource. Three frames after the
		// click, wave plays at speed 1 and the source plays the hello clip.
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
	public void AnimationReactorsFadeToggleScrubAndSetAnimators()
	{
		Scene();
		// Each call makes a new object whose Animation holds one 2 s clip under the given name.
		Animation Animated(string name, string clip)
		{
			var animation = Add<Animation>(new GameObject(name));
			animation.AddClip(new AnimationClip { name = clip, length = 2f }, clip);
			return animation;
		}
		var walker = Animated("Walker", "walk");
		var cross = Add<AnimationCrossFadeReactor>(walker.gameObject);
		cross.clip = walker.GetClip("walk");
		cross.speed = 2;
		var waver = Animated("Waver", "wave");
		var toggle = Add<AnimationPlayPauseReactor>(waver.gameObject);
		toggle.clip = waver.GetClip("wave");
		var turner = Animated("Turner", "turn");
		var scrub = Add<AnimationScrubReactor>(turner.gameObject);
		scrub.clip = turner.GetClip("turn");
		var runner = Animated("Runner", "run");
		// Run is already playing at speed 1 before the click, so the speed reactor changes a
		// running state.
		runner.Play("run");
		var faster = Add<AnimationSpeedReactor>(runner.gameObject);
		var controls = Add<FireToControlReactor>(runner.gameObject);
		controls.controls = new List<ControlReactorBase> { scrub, faster };
		// By position, 0.25 goes to the scrub, which sets turn's normalized time to 0.25, and 0.5
		// goes to the speed reactor, which takes run from 1 to 1.5.
		controls.values = new List<float> { 0.25f, 0.5f };
		var door = new GameObject("Door");
		var animator = Add<Animator>(door);
		var open = Add<BoolLogic>(door);
		open.SetValue(true);
		var parameters = Add<AnimatorReactor>(door);
		parameters.speed = 2;
		// The bool parameter reads its value from the BoolLogic open, which is set true, so the
		// animator's open is true after the click.
		parameters.BoolParametersList = new List<AnimatorReactorImpl.BoolParameter> { new AnimatorReactorImpl.BoolParameter { name = "open", value = open } };
		parameters.IntParametersList = new List<AnimatorReactorImpl.IntParameter>();
		parameters.FloatParametersList = new List<AnimatorReactorImpl.FLoatParameter>();
		var controller = new RuntimeAnimatorController();
		var setter = Add<AnimatorControllerSetterReactor>(door);
		// referenceName Door matches the door object's name, and that is where the controller ends
		// up.
		setter.referenceName = "Door";
		setter.refController = controller;
		var radio = new GameObject("Radio");
		Add<AudioSource>(radio).clip = new AudioClip { name = "song", length = 5f };
		var playPause = Add<AudioSourcePlayPauseReactor>(radio);
		Button(cross, toggle, controls, parameters, setter, playPause);
		Click();
		Assert.True(walker.IsPlaying("walk") && waver.IsPlaying("wave") && radio.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(2f, walker["walk"].speed);
		Assert.Equal(0.25f, turner["turn"].normalizedTime, 3);
		Assert.Equal(1.5f, runner["run"].speed);
		Assert.True(animator.GetBool("open"));
		Assert.Equal(2f, animator.speed);
		Assert.Same(controller, animator.runtimeAnimatorController);
		// A second click toggles both: wave's speed drops to 0 and the radio stops.
		Click();
		Assert.Equal(0f, waver["wave"].speed);
		Assert.False(radio.GetComponent<AudioSource>().isPlaying);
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
		// The sequence fires one entry per fire: off on the first click, on on the second.
		sequence.fires.AddRange(new FireReactorBase[] { off, on });
		var count = Add<IntLogic>(logic);
		var one = Add<IntLogic>(logic);
		one.SetValue(1);
		var add = Add<NumericalLogicModifyReactor>(logic);
		add.firstValue = count;
		add.secondValue = one;
		var delay = Add<TimedDelayReactor>(logic);
		// The 0.3 s delay has not passed after 5 frames but has after 11. Each click therefore
		// adds one to count: 0 + 1 = 1, then 2.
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

	[Fact]
	public void LogicReactorsBranchOnDeviceValuesAndServers()
	{
		Scene();
		// The HTTP reactor reads from the local content server, so the server has to be running.
		ContentServer.Ensure();
		var logic = new GameObject("Logic");
		var first = Lamp("First");
		var second = Lamp("Second");
		var sequence = Add<SequenceReactor>(logic);
		sequence.fires.AddRange(new FireReactorBase[] { first, second });
		var restart = Add<ResetSequenceReactor>(logic);
		// Button fires sequence, restart, sequence. The restart rewinds the sequence, so both of
		// its fires hit first and second stays lit.
		restart.sequences = new List<SequenceReactorImpl> { sequence };
		var heads = Lamp("Heads");
		var tails = Lamp("Tails");
		var random = Add<RandomSequenceReactor>(logic);
		random.fires.AddRange(new FireReactorBase[] { heads, tails });
		// Fired twice with noRepeat, the random sequence picks each of its two reactors once, so
		// heads and tails both go out.
		random.noRepeat = true;
		// Fires once both of its triggers fired: the super timer at 0.3 s, then the button.
		var both = Lamp("Both");
		var multi = Add<MultiTrigger>(logic);
		multi.fires.Add(both);
		// The 12 frames before the click pass 0.3 s, so the timer has fired multi once. Both stays
		// lit until the button fires multi too.
		Add<SuperTimerTrigger>(logic).TimesAndFireLists = new List<SuperTimerTriggerImpl.timeAndFireList> { new SuperTimerTriggerImpl.timeAndFireList { time = 0.3f, fires = new List<FireReactorBase> { multi } } };
		var upright = Lamp("Upright");
		var lying = Lamp("Lying");
		var poster = new GameObject("Poster");
		// Turned -90 about x, the poster counts as vertical: the vertical list fires and other
		// does not.
		poster.transform.rotation = Quaternion.Euler(-90, 0, 0);
		var orientation = Add<TargetOrientationReactor>(poster);
		orientation.vertical.Add(upright);
		orientation.other.Add(lying);
		var english = Lamp("English");
		var language = Add<DeviceLanguageReactor>(logic);
		// The asserts expect the player to report the English language and the model PC, and card
		// 7 not to be among the favourites.
		language.languageBlocks.Add(new DeviceLanguageReactorImpl.LanguageBlock { language = SystemLanguage.English, trueFireReactors = { english } });
		var pc = Lamp("PC");
		var model = Add<DeviceModelReactor>(logic);
		model.desiredModel = "PC";
		model.trueFireReactors.Add(pc);
		var noFavourites = Lamp("No Favourites");
		var favourites = Add<CheckFavoritesReactor>(logic);
		favourites.cardsList.Add(7);
		favourites.falseFireReactors.Add(noFavourites);
		var three = Add<IntLogic>(logic);
		three.SetValue(3);
		var score = Add<FloatLogic>(logic);
		score.SetValue(2.5f);
		var greater = Lamp("Greater");
		var compare = Add<NumericalLogicCompareReactor>(logic);
		// 3 > 2.5, compared across an IntLogic and a FloatLogic, so the true list fires.
		compare.compareType = NumericalLogicCompareReactorImpl.NumericalCompare.GreaterThan;
		compare.firstValue = three;
		compare.secondValue = score;
		compare.trueFireList.Add(greater);
		var word = Add<StringLogic>(logic);
		word.SetValue("yes");
		var same = Lamp("Same");
		var equal = Add<ValueLogicIsEqualReactor>(logic);
		equal.firstValue = word;
		// Both sides are the same StringLogic, so they compare equal.
		equal.secondValue = word;
		equal.trueFireList.Add(same);
		var flag = Add<BoolLogic>(logic);
		var on = Add<BoolLogic>(logic);
		on.SetValue(true);
		var flagged = Lamp("Flagged");
		flag.fires.Add(flagged);
		var set = Add<ValueLogicSetReactor>(logic);
		set.CurrentValue = flag;
		// Setting flag to on's true makes flag fire its own list, which switches off Flagged.
		set.SetToValue = on;
		var restored = Add<FloatLogic>(logic);
		var save = Add<ValuePlayerPrefsReactor>(logic);
		save.projectName = "Quiz";
		// The stored key joins projectName, key and Exb: Quiz + score + Exb gives QuizscoreExb.
		save.valueList = new List<ValuePlayerPrefsReactorImpl.SaveValueLogicInformation> { new ValuePlayerPrefsReactorImpl.SaveValueLogicInformation { key = "score", ValueData = score } };
		var read = Add<ValuePlayerPrefsReactor>(logic);
		read.projectName = "Quiz";
		read.saveOption = ValuePlayerPrefsReactorImpl.SaveOptions.Read;
		// read comes after save in the button's list, so it finds 2.5 already stored under the
		// same key.
		read.valueList = new List<ValuePlayerPrefsReactorImpl.SaveValueLogicInformation> { new ValuePlayerPrefsReactorImpl.SaveValueLogicInformation { key = "score", ValueData = restored } };
		var reading = Add<FloatLogic>(logic);
		var request = Add<HTTPRequestsReactor>(logic);
		// The URL points at the local server's /reactor/value.txt, and its reply ends up in
		// reading as 21.5.
		request.RequestURL = "http://127.0.0.1:" + Server.Program.DefaultPort + "/reactor/value.txt";
		request.ResultReceiver = reading;
		var temperature = Add<TextMesh>(new GameObject("Temperature"));
		var cloudy = Lamp("Cloudy");
		var weather = Add<WeatherReactor>(logic);
		weather.CloudyDay = weather.CloudyNight = new List<FireReactorBase> { cloudy };
		weather.TemperatureReactors = new List<ControlReactorBase>();
		weather.TemperatureMeshes = new List<TextMesh> { temperature };
		var gui = Add<ValueGUIReactor>(logic);
		var meter = Add<ControlTestReactor>(logic);
		meter.ControlText = "meter";
		var controls = Add<FireToControlReactor>(logic);
		controls.controls = new List<ControlReactorBase> { meter };
		controls.values = new List<float> { 0.5f };
		// The asserts rely on the order of this list, as with sequence and restart, and with save
		// before read.
		Button(sequence, restart, sequence, random, random, multi, orientation, language, model, favourites, compare, equal, set, save, read, request, weather, gui, controls);
		Frames(12);
		Assert.False(Out(both));
		// Logged captures what the click writes to the console: meter = 0.5 from the control test
		// reactor and the NGUI notice from the GUI reactor.
		string log = Logged(Click);
		Assert.Contains("meter = 0.5", log);
		Assert.Contains("NGUI not installed", log);
		Frames(2);
		Assert.True(Out(first) && !Out(second) && Out(heads) && Out(tails) && Out(both));
		Assert.True(Out(upright) && !Out(lying) && Out(english) && Out(pc) && Out(noFavourites) && Out(greater) && Out(same) && Out(flagged));
		Assert.Equal(2.5f, PlayerPrefs.GetFloat("QuizscoreExb"));
		Assert.Equal(2.5f, restored.GetFloatValue());
		// The request reply and the weather text only appear after some frames, so this waits for
		// both.
		Assert.True(FramesUntil(() => reading.GetFloatValue() == 21.5f && temperature.text != ""));
		Assert.Equal("64\u00B0F", temperature.text);
		Assert.True(Out(cloudy));
	}

	/// <summary>
	/// Records each redirect, chapter change and webview call as a string, in call order, for the
	/// assert. Going back is never possible, and every chapter reports ready, which lets
	/// ChapterReadyTrigger fire for chapter 2.
	/// </summary>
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
		var ready = Lamp("Ready");
		var chapterReady = Add<ChapterReadyTrigger>(content);
		chapterReady.chapter = 2;
		chapterReady.fires.Add(ready);
		var target = new ExperienceReactor();
		// The experience carries Chapter::2 and the id exp1. Init hands the handler the recording
		// target, which the reactors under Content then reach.
		Add<ExperienceHandler>(experience).Init(new ARExperience(null, null, null, null, null, "Chapter::2") { id = "exp1" }, target, null, null, null, null);
		Button(redirect, chapter, web, shot, debug);
		Click();
		// chapterNumber 3 arrives as index 2. The redirect passes the experience's own Chapter::2
		// and exp1, and the webview gets exp1 too.
		Assert.Equal(new[] { "redirect Chapter::2 exp1", "chapter 2", "web http://example.com/page exp1" }, target.calls);
		// The screenshot path is set only after some frames, and it must lie under DataFolder and
		// point at a file that exists.
		Assert.True(FramesUntil(() => TakeScreenshotReactorImpl.lastScreenshotPath != null && TakeScreenshotReactorImpl.lastScreenshotPath.StartsWith(DataFolder)));
		Assert.True(File.Exists(TakeScreenshotReactorImpl.lastScreenshotPath));
		// ShowDebugMenuReactor leaves 1 stored under the debug key.
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDataKeys.PlayerPrefKeys.DEBUG_KEY));
		Assert.True(Out(ready));
	}

	[Fact]
	public void AppReactorsChangeTheRunningAppsMenuAndLocation()
	{
		// The whole running app is used instead of Scene, and the asserts read LocationProvider
		// and UIManager directly.
		StartApp();
		var reactors = new GameObject("Reactors");
		var spoof = Add<SpoofGPSReactor>(reactors);
		spoof.lat = 48.85f;
		spoof.lng = 2.35f;
		var menu = Add<ChangeAppMenuReactor>(reactors);
		menu.state = UIManager.MENU_STATE_AR;
		Button(spoof, menu);
		Click();
		Frames(2);
		Assert.Equal(new Vector2(48.85f, 2.35f), Utilities.LocationProvider.Coordinates.coordinates);
		Assert.Equal(UIManager.MENU_STATE_AR, UIManager.CurrentState);
		// With clear set, the same click drops the spoofed position.
		spoof.clear = true;
		Click();
		Assert.NotEqual(new Vector2(48.85f, 2.35f), Utilities.LocationProvider.Coordinates.coordinates);
	}

	[Fact]
	public void AutoBehavioursFollowPauseAndReset()
	{
		Scene();
		var leader = new GameObject("Leader");
		var follower = new GameObject("Follower");
		follower.transform.position = new Vector3(0, 1, 0);
		// The follower starts 1 unit above the leader and keeps that offset, so moving the leader
		// to (5, 0, 0) puts it at (5, 1, 0).
		Add<FollowObjectBehavior>(follower).objToFollow = leader;
		var animation = Add<Animation>(follower);
		animation.AddClip(new AnimationClip { name = "idle", length = 5f }, "idle");
		animation.Play("idle");
		Frames(1);
		leader.transform.position = new Vector3(5, 0, 0);
		Frames(1);
		Assert.Equal(new Vector3(5, 1, 0), follower.transform.position);

		// Alive false pauses the behaviours: the follower ignores the leader's move and the idle
		// clip's speed is 0.
		BehaviorController.Alive = false;
		leader.transform.position = Vector3.zero;
		Frames(2);
		Assert.Equal(new Vector3(5, 1, 0), follower.transform.position);
		Assert.Equal(0f, animation["idle"].speed);
		// Resuming activates the behaviour again, which takes the offset it finds then.
		BehaviorController.Alive = true;
		leader.transform.position = new Vector3(1, 0, 0);
		Frames(1);
		// On resume the offset is (5, 1, 0) − (0, 0, 0), so the leader at (1, 0, 0) puts the
		// follower at (6, 1, 0).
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
		// The first fire turns the lamp off. ResetChildren rewinds the sequence on the follower,
		// so the second fire turns it off again rather than on.
		BehaviorController.ResetChildren(follower);
		sequence.Fire();
		Assert.False(lamp.activeSelf);
	}

	[Fact]
	public void AutoBehavioursTrackTimeCameraParticlesAndSpace()
	{
		Scene();
		var arCamera = new GameObject("ARCamera");
		Add<Camera>(arCamera);
		// The AR camera sits at z -5 with a QCARBehaviour, and the camera-relative positions and
		// distances below are measured from it, not from the main camera at -10.
		Add<QCARBehaviour>(arCamera);
		arCamera.transform.position = new Vector3(0, 0, -5);
		var hands = new[] { new GameObject("Seconds"), new GameObject("Minutes"), new GameObject("Hours") };
		var analog = Add<AnalogClockBehavior>(new GameObject("Analog"));
		analog.secondsHand = hands[0].transform;
		analog.minutesHand = hands[1].transform;
		analog.hoursHand = hands[2].transform;
		var year = Add<TextMesh>(new GameObject("Year"));
		var clock = Add<ClockBehavior>(year.gameObject);
		clock.meshes = new List<TextMesh> { year };
		clock.customFormat = "yyyy";
		var days = Add<TextMesh>(new GameObject("Days"));
		var countdown = Add<CountdownTimer>(days.gameObject);
		// The target is two days and three hours ahead, so the days field shows 02: whole days, in
		// two digits.
		System.DateTime target = System.DateTime.UtcNow.AddDays(2).AddHours(3);
		countdown.targetYear = target.Year;
		countdown.targetMonth = target.Month;
		countdown.targetDay = target.Day;
		countdown.targetHour = target.Hour;
		countdown.targetMinute = target.Minute;
		countdown.days = new List<TextMesh> { days };
		countdown.hours = countdown.minutes = countdown.seconds = new List<TextMesh>();
		var follower = Add<FollowCameraBehavior>(new GameObject("Badge"));
		follower.offset = Vector3.up;
		var facer = Add<LookAtCameraBehavior>(new GameObject("Facer"));
		facer.transform.position = new Vector3(5, 0, -5);
		var turner = Add<RotateTowardsObject>(new GameObject("Turner"));
		turner.targetCamera = true;
		turner.transform.position = new Vector3(-5, 0, -5);
		var leader = new GameObject("Leader");
		var looker = Add<LookAtObjectBehavior>(new GameObject("Looker"));
		looker.lookObject = leader;
		looker.transform.position = new Vector3(0, 0, -3);
		var tail = Add<FollowObjectBehaviorSuper>(new GameObject("Tail"));
		tail.objToFollow = leader;
		tail.transform.position = new Vector3(0, 2, 0);
		var vane = Add<FollowRotation>(new GameObject("Vane"));
		vane.followObject = leader.transform;
		var distance = Add<FloatLogic>(leader);
		var angle = Add<FloatLogic>(leader);
		var tracker = Add<TargetDistanceLogicValueBehavior>(leader);
		tracker.trackingObject = leader.transform;
		tracker.trackingDistance = distance;
		var bearing = Add<TargetAngleLogicValueBehavior>(leader);
		bearing.trackingObject = leader.transform;
		bearing.angleXZ = angle;
		var height = Add<FloatLogic>(leader);
		var transformValues = Add<TransformLogicValueBehavior>(leader);
		transformValues.trackingObject = tail.transform;
		transformValues.position = new TransformLogicValueBehaviorImpl.TransformValueLogicInformation { y = height };
		transformValues.rotation = new TransformLogicValueBehaviorImpl.TransformValueLogicInformation();
		transformValues.scale = new TransformLogicValueBehaviorImpl.TransformValueLogicInformation();
		var streamer = Add<FunctionValueStreamerBehavior>(new GameObject("Streamer"));
		var shader = Add<MeshRenderer>(new GameObject("Shader"));
		shader.material = new Material(Shader.Find("Diffuse"));
		var activity = Add<ShaderParamActivityBehavior>(shader.gameObject);
		activity.shaderParameter = "_Glow";
		activity.threshold = 2;
		Frames(2);
		leader.transform.position = new Vector3(0, 0, 1);
		leader.transform.rotation = Quaternion.Euler(0, 40, 0);
		Frames(1);
		System.TimeSpan now = System.DateTime.Now.TimeOfDay;
		// The minute hand turns 6 degrees a minute about z, 360 an hour. DeltaAngle handles the
		// wrap, and 1 degree of slack is allowed.
		Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(hands[1].transform.localEulerAngles.z, (float)(now.TotalMinutes * 6))), 0f, 1f);
		Assert.Equal(System.DateTime.Now.Year.ToString(), year.text);
		Assert.Equal("02", days.text);
		// The badge sits 1 above the AR camera at (0, 0, -5). The facer at x 5 turns left towards
		// it, and the turner at x -5 turns right.
		Near(new Vector3(0, 1, -5), follower.transform.position);
		Near(Vector3.left, facer.transform.forward);
		Near(Vector3.right, turner.transform.forward);
		// The looker at z -3 faces the leader at z 1, straight forward. The tail keeps its offset
		// of 2 above the leader, which is now at (0, 0, 1).
		Near(Vector3.forward, looker.transform.forward);
		Near(new Vector3(0, 2, 1), tail.transform.position);
		Assert.Equal(40f, vane.transform.eulerAngles.y, 2);
		// From the leader at z 1 to the AR camera at z -5 is 6. The height value reads the tail's
		// y, which is 2.
		Assert.Equal(6f, distance.GetFloatValue(), 3);
		Assert.Equal(140f, angle.GetFloatValue(), 1);
		Assert.Equal(2f, height.GetFloatValue());
		Assert.Equal(Time.time, streamer.transform.localPosition.x);
		Assert.Equal(0.25f, shader.material.GetFloat("_Glow"));

		// Particle sizes follow the target's scale; the scaler lays its particles towards the mesh's vertices; turbulence pushes them.
		var grower = new GameObject("Grower");
		var sparks = Add<ParticleSystem>(new GameObject("Sparks"));
		var particleScaling = Add<ParticleScalingBehavior>(sparks.gameObject);
		particleScaling.targetObject = grower;
		particleScaling.listParticleSystem = new List<ParticleSystem> { sparks };
		var shape = Add<MeshFilter>(new GameObject("Shape"));
		shape.sharedMesh = new Mesh { vertices = new[] { new Vector3(2, 0, 0) } };
		var dust = Add<ParticleSystem>(new GameObject("Dust"));
		dust.emissionRate = 0;
		dust.Emit(Vector3.zero, Vector3.zero, 1, 100, Color.white);
		dust.transform.localScale = Vector3.one * 0.5f;
		Add<GeoInstParticleScalerBehavior>(dust.gameObject).ptPosObj = shape.gameObject;
		var smoke = Add<ParticleSystem>(new GameObject("Smoke"));
		smoke.emissionRate = 0;
		smoke.Emit(new Vector3(0.3f, 0.2f, 0.1f), Vector3.zero, 1, 100, Color.white);
		Add<TurbulenceFieldBehavior>(smoke.gameObject);
		Frames(2);
		// The target's scale of 2 comes through as a startSize of 2.
		grower.transform.localScale = Vector3.one * 2;
		Frames(1);
		Assert.Equal(2f, sparks.startSize);
		var particles = new ParticleSystem.Particle[1];
		dust.GetParticles(particles);
		// The one dust particle ends at (1, 0, 0), half of the vertex's x of 2, with the dust
		// scaled 0.5.
		Near(new Vector3(1, 0, 0), particles[0].position);
		smoke.GetParticles(particles);
		Assert.NotEqual(Vector3.zero, particles[0].velocity);

		// Holding the pointer on the swatch picks its texture's colour.
		var swatch = new GameObject("Swatch");
		Add<MeshFilter>(swatch).sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
		var swatchRenderer = Add<MeshRenderer>(swatch);
		swatchRenderer.material = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(2, 2) };
		Add<MeshCollider>(swatch);
		var green = new Texture2D(2, 2);
		green.SetPixels(new[] { Color.green, Color.green, Color.green, Color.green });
		var picker = Add<ColorPickerBehavior>(swatch);
		picker.colorSourceTexture = green;
		picker.targetMaterial = new Material(Shader.Find("Diffuse"));
		Frames(1);
		// A drag without movement holds the pointer at the swatch's screen point, the origin.
		Player.Drag(new Vector2(540, 960), new Vector2(540, 960), 2);
		Frames(3);
		Assert.Equal(Color.green, picker.targetMaterial.color);

		// The space scenes: an ellipse of radius 2, a belt of 3 rocks 20 to 40 away, a planet set up from its arrays, a galaxy
		// of 2 arms of 5 clouds, and levels faded by the camera's distance to the target (near: the first level).
		var ring = Add<CreateEllipseBehavior>(new GameObject("Ring"));
		ring.majorRadius = 2;
		var belt = Add<AsteroidBeltBehavior>(new GameObject("Belt"));
		belt.instanceObjs = new[] { new GameObject("Rock") };
		belt.numInstances = 3;
		belt.verticalOffset = 0;
		var planet = new GameObject("Planet");
		var orbit = Child<FunctionValueStreamerBehavior>(planet, "orbit");
		var planetBody = Child<Transform>(orbit.gameObject, "body");
		var path = Child<CreateEllipseBehavior>(planet, "path");
		var solar = Add<SolarSystemSetupBehavior>(new GameObject("Solar"));
		solar.planets = new[] { planet };
		solar.distances = new[] { 3f };
		solar.scales = new[] { 0.5f };
		solar.speeds = new[] { 2f };
		var galaxy = Child<SpiralGalaxyBehavior>(new GameObject("Sky"), "Galaxy");
		galaxy.numArms = 2;
		galaxy.numArmPars = 5;
		galaxy.cloudColors = galaxy.strandColors = galaxy.starColors = new Gradient();
		var levels = new[] { Child<Light>(new GameObject("Level 1"), "Sun"), Child<Light>(new GameObject("Level 2"), "Star") };
		var cosmos = Add<CosmosControllerBehavior>(new GameObject("Cosmos"));
		cosmos.levels = new[] { levels[0].transform.parent.gameObject, levels[1].transform.parent.gameObject };
		cosmos.imageTarget1 = leader;
		cosmos.arCamera = arCamera;
		Frames(2);
		// A majorRadius of 2 spans 4 along x.
		Assert.Equal(4f, ring.GetComponent<LineRenderer>().bounds.size.x, 3);
		Assert.Equal(3, belt.transform.childCount);
		foreach (Transform rock in belt.transform)
			Assert.InRange(rock.localPosition.magnitude, 20f, 40f);
		// The planet's arrays apply by index: distance 3 puts the body at z 3 under orbit, scale
		// 0.5 sizes it, speed 2 goes to orbit, and 3 becomes the path's radius.
		Near(new Vector3(0, 0, 3), planetBody.localPosition);
		Near(Vector3.one * 0.5f, planetBody.localScale);
		Assert.Equal(2f, orbit.speed);
		Assert.Equal(3f, path.majorRadius);
		// 2 arms × 5 clouds give 10 particles.
		Assert.Equal(10, galaxy.transform.Find("galaxy_clouds").GetComponent<ParticleSystem>().particleCount);
		// The AR camera is 6 from the target at (0, 0, 1), so the first level is the near one. It
		// stays lit, while the second level's light is at 0 and its parent is scaled to zero.
		Assert.Equal(new[] { 1f, 0f }, new[] { levels[0].intensity, levels[1].intensity });
		Assert.Equal(Vector3.zero, levels[1].transform.parent.localScale);
	}
}
