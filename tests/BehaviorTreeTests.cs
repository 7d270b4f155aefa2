/*
 * Drives behaviour trees end to end through the player. Each test builds a BehaviorTree component
 * on a child object of an experience handler and points it at a JSON asset from
 * Resources/BehaviorTrees. It also supplies named object references, then runs frames so the
 * tree's Start loads and links the nodes. Console output is captured by Log around the frames that
 * matter. The assertions then check node state, scene objects or the logged lines. The constructor
 * starts the app and requires BehaviorTreeController to be alive, and the first test shows that
 * nodes print nothing while that flag is off.
 */
using System;
using System.IO;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

// Behaviour trees: a tree JSON from Resources/BehaviorTrees under an experience handler, run by the app's BehaviorTreeController.
public class BehaviorTreeTests : PlayerTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every test. StartApp comes
	/// first so the controller exists before any tree is built. The assert stops a test at once if
	/// the app came up without the controller.
	/// </summary>
	public BehaviorTreeTests()
	{
		StartApp();
		Assert.True(BehaviorTreeController.Alive);
	}

	// The tree on its own object under the handler, as an experience carries it; Start runs in the next frame.
	static BehaviorTree Tree(string file, params (string id, UnityEngine.Object obj)[] refs)
	{
		// Each call makes a new handler object, so trees made through this overload never share a
		// parent. The chapter test instead passes its own initialised ExperienceHandler to the
		// overload below.
		return Tree(new GameObject("Experience").AddComponent<ToolkitExperienceHandler>(), file, refs);
	}

	/// <summary>
	/// The parent, the data file and the references are all set before the single frame, because
	/// that frame's Start reads them. Afterwards tree.data holds the loaded nodes, or null when
	/// loading failed, as TreeThatFailsToLoadLogsAndDoesNothing checks.
	/// </summary>
	static BehaviorTree Tree(Component handler, string file, params (string id, UnityEngine.Object obj)[] refs)
	{
		var tree = new GameObject("Tree").AddComponent<BehaviorTree>();
		tree.transform.parent = handler.transform;
		// The path is relative to a Resources folder and carries no extension, and Resources.Load
		// gives null for a name that is not there.
		tree.treeDataFile = Resources.Load<TextAsset>("BehaviorTrees/" + file);
		// Each (id, object) tuple becomes one ObjectReferenceData entry, added in the order the
		// caller gives.
		foreach (var r in refs) tree.objectReferenceDataList.Add(new BehaviorTreeBase.ObjectReferenceData(r.id, r.obj));
		Frames(1);
		return tree;
	}

	// What the app logs while the action runs.
	static string Log(Action action)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		// Console.Out is swapped for the StringWriter only while the action runs. The finally
		// block restores it even when an assert inside the action throws, so later output still
		// reaches the real console. Anything logged outside the action is not captured.
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void TreeLoadsLinksAndRunsItsNodes()
	{
		// The Load tree holds exactly two nodes, update and then log. The Connected state on log's
		// react input shows that the link from update was resolved at load.
		BehaviorTree tree = Tree("Load");
		Assert.Equal(2, tree.data.nodes.Count);
		var log = (TestReactorNode)tree.data.FindNode("log");
		Assert.Equal("tick", log.text);
		Assert.Equal("Log", log.GetNodeName());
		Assert.Equal(HookState.Connected, log.inputs["react"].hookState);
		Assert.True(log.Alive);
		// One frame is enough for the linked update node to make log print its text, tick.
		Assert.Contains("tick", Log(() => Frames(1)));

		// With the controller off, two frames print nothing. Turning it back on resumes ticking
		// without reloading the tree, so the loaded graph survives the pause.
		BehaviorTreeController.Alive = false;
		Assert.DoesNotContain("tick", Log(() => Frames(2)));
		BehaviorTreeController.Alive = true;
		Assert.Contains("tick", Log(() => Frames(1)));
	}

	[Fact]
	public void SavedTreeLoadsBackTheSame()
	{
		BehaviorTree tree = Tree("Load");
		// This is a round trip: NodeSerializer writes the loaded tree, and JSONSerializer reads it
		// into a fresh BehaviorTreeData. The fresh data keeps the node order and the text, but it
		// never runs, which is why its node reports Alive false.
		string json = NodeSerializer.Serialize(tree);
		BehaviorTreeData data = new JSONSerializer().Deserialize<BehaviorTreeData>(json);
		Assert.Equal(new[] { "update", "log" }, data.nodes.ConvertAll(n => n.GetNodeID()));
		Assert.Equal("tick", ((TestReactorNode)data.nodes[1]).text);
		Assert.False(((BehaviorNode)data.nodes[1]).Alive);
		// Assert.Equal on the two link collections compares them element by element, so both order
		// and count must match.
		Assert.Equal(tree.data.links, data.links);
	}

	[Fact]
	public void TreeThatFailsToLoadLogsAndDoesNothing()
	{
		BehaviorTree tree = null;
		// The tree and its frames run inside Log so the load error is captured. The error text
		// names NoSuchNode, and data stays null afterwards.
		string log = Log(() => { tree = Tree("Broken"); Frames(2); });
		Assert.Contains("NoSuchNode", log);
		Assert.Null(tree.data);
	}

	[Fact]
	public void TriggerNodesFireOnTimeTapEnableAndDestroy()
	{
		var lamp = new GameObject("Lamp");
		// The lamp starts inactive, so it can only become active through the tap handled further
		// down.
		lamp.SetActive(false);
		var cube = new GameObject("Cube");
		Tree("Triggers", ("lamp", lamp), ("cube", cube));
		// Twenty frames cover the timer and the destroy. A destroyed Unity object converts to
		// false, which is what Assert.False(cube) relies on.
		string log = Log(() => Frames(20));
		Assert.Contains("timer fired", log);
		Assert.Contains("cube destroyed", log);
		Assert.False(cube);
		Assert.DoesNotContain("both fired", log);

		// both fired is absent after the first twenty frames. It shows up only in the four frames
		// after the tap, together with tapped and lamp on.
		Player.Tap(540, 960);
		log = Log(() => Frames(4));
		Assert.Contains("tapped", log);
		Assert.True(lamp.activeSelf);
		Assert.Contains("lamp on", log);
		Assert.Contains("both fired", log);
	}

	/// <summary>
	/// This is a minimal IExperienceReactor whose only live answer is IsChapterReady. That method
	/// returns true for index 0 once ready is set, and false for any other index; every other
	/// member does nothing or returns false.
	/// </summary>
	class Chapters : IExperienceReactor
	{
		public bool ready;
		public void Redirect(string redirectUrl, string experienceId) { }
		public void ChangeChapterIndex(int index) { }
		public void Back() { }
		public bool CanGoBack() { return false; }
		public void OpenWebview(string url, string experienceId) { }
		public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, AExperience experience, bool usingScreenshot) { }
		public bool IsChapterReady(int index) { return ready && index == 0; }
	}

	/// <summary>
	/// The BoxCollider is what taps, gestures and focus checks can hit. The tests place these boxes
	/// at (0, 0, 10), and one test later lifts a box to y 50 so it is out of focus.
	/// </summary>
	static GameObject Box(string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.transform.position = position;
		return go;
	}

	[Fact]
	public void TriggerNodesFireOnChapterOrientationAnimationFocusAndGestures()
	{
		var chapters = new Chapters();
		var handler = new GameObject("Experience").AddComponent<ExperienceHandler>();
		// Init receives the Chapters object as its reactor, so the tree's chapter-ready check goes
		// through Chapters.IsChapterReady. The other collaborators are left null.
		handler.Init(new ARExperience(), chapters, null, null, null, null);
		var button = Box("Button", new Vector3(0, 0, 10));
		var spinner = new GameObject("Spinner");
		var clip = new AnimationClip { name = "spin", length = 1f };
		spinner.AddComponent<Animation>().AddClip(clip, "spin");
		// The tree is built under this handler rather than a fresh one, so its nodes reach the
		// Chapters object.
		string log = Log(() => { Tree(handler, "Triggers2", ("button", button), ("spinner", spinner), ("spin", clip)); Frames(2); });
		Assert.Contains("focused", log);
		Assert.DoesNotContain("unfocused", log);
		// chapter ready stays out of the log while ready is false. It appears only after ready is
		// set to true, because IsChapterReady(0) then answers true.
		Assert.DoesNotContain("chapter ready", log);
		chapters.ready = true;
		Player.SetDeviceOrientation(DeviceOrientation.LandscapeLeft);
		spinner.GetComponent<Animation>().Play("spin");
		log = Log(() => Frames(20));
		Assert.Contains("chapter ready", log);
		Assert.Contains("landscape left", log);
		Assert.Contains("animation event", log);

		Player.Tap(540, 960);
		log = Log(() => Frames(4));
		Assert.Contains("button touched", log);
		Assert.Contains("screen pressed", log);
		Assert.Contains("button pressed", log);
		Assert.DoesNotContain("released", log);
		// The drag starts and ends at the same point, so the pointer never moves. The nine frames
		// cover its six steps and the release, which logs screen released and button released.
		Player.Drag(new Vector2(540, 960), new Vector2(540, 960), 6);
		log = Log(() => Frames(9));
		Assert.Contains("screen released", log);
		Assert.Contains("button released", log);
		// Moving 360 pixels to the right, from x 540 to x 900, over three steps logs swiped right
		// and button swiped, but not swiped left.
		Player.Drag(new Vector2(540, 960), new Vector2(900, 960), 3);
		log = Log(() => Frames(6));
		Assert.Contains("swiped right", log);
		Assert.DoesNotContain("swiped left", log);
		Assert.Contains("button swiped", log);

		// Lifting the box from y 0 to y 50 leaves the camera's focus, and the next two frames log
		// unfocused.
		button.transform.position = new Vector3(0, 50, 10);
		Assert.Contains("unfocused", Log(() => Frames(2)));
	}

	[Fact]
	public void HandlerReactorsCallTheExperienceHandler()
	{
		var panel = new GameObject("Panel");
		panel.SetActive(false);
		// The panel starts inactive. After the tree runs, the activeViews entry for Experience UI
		// Root lists only Panel.
		string log = Log(() => { Tree("Handler", ("panel", panel)); Frames(2); });

		Assert.Contains("Open Webview url = http://127.0.0.1:8480/page", log);
		Assert.Contains("Redirect called", log);
		Assert.Contains("Add to favorites", log);
		Assert.Contains("Open video URL in fullscreen - videoUrl", log);
		// The whole logged line is matched, so each share field is checked at once: the subject
		// empty, the type EMAIL and usingScreenshot False.
		Assert.Contains("ShowSharePanel urlOrPath = http://127.0.0.1:8480/share, message = Look, subject = , shareType = EMAIL, usingScreenshot = False", log);
		Assert.Contains("Change Chapter to 2", log);
		Assert.Equal(new[] { "Panel" }, View.activeViews["Experience UI Root"].elements);
	}

	[Fact]
	public void ObjectReactorsCloneReparentHideAndPaint()
	{
		var cube = new GameObject("Cube");
		cube.AddComponent<MeshRenderer>();
		var holder = new GameObject("Holder");
		var ball = new GameObject("Ball");
		var box = new GameObject("Box");
		// The material is passed in as a reference. Assert.Same on the cube's sharedMaterial later
		// proves the tree assigned this very instance, not a copy.
		var red = new Material(Shader.Find("Diffuse")) { name = "Red" };
		Tree("Objects", ("cube", cube), ("holder", holder), ("ball", ball), ("box", box), ("red", red));
		Frames(2);
		// The clone is found by its name, Copy0, under holder, and its localPosition is checked as
		// (1, 2, 3) relative to holder.
		Transform copy = holder.transform.Find("Copy0");
		Assert.NotNull(copy);
		Assert.Equal(new Vector3(1, 2, 3), copy.localPosition);
		Assert.Same(holder.transform, ball.transform.parent);
		Assert.False(box.activeSelf);
		Assert.Same(red, cube.GetComponent<Renderer>().sharedMaterial);
	}

	[Fact]
	public void ObjectReactorsDriveBodiesAnimationSoundDragAndScreenshot()
	{
		var heavy = new GameObject("Heavy");
		// The body is given mass 2 before the tree runs. The force is then expected as (0, -19.6,
		// 0), which is -9.8 times that mass.
		heavy.AddComponent<Rigidbody>().mass = 2;
		var walker = new GameObject("Walker");
		Animator animator = walker.AddComponent<Animator>();
		var walk = new RuntimeAnimatorController { name = "Walk" };
		var dancer = new GameObject("Dancer");
		var dance = new AnimationClip { name = "dance", length = 5f };
		Animation animation = dancer.AddComponent<Animation>();
		animation.AddClip(dance, "dance");
		var speaker = new GameObject("Speaker");
		AudioSource audio = speaker.AddComponent<AudioSource>();
		// playOnAwake is turned off, so audio.isPlaying afterwards can only come from the tree.
		audio.playOnAwake = false;
		audio.clip = new AudioClip { name = "beep", length = 5f };
		var crate = Box("Crate", new Vector3(0, 0, 10));
		// The twelve frames run inside Log so that the screenshot path the app prints is captured
		// and compared with DataFolder/Screenshot.png.
		string log = Log(() => { Tree("Objects2", ("heavy", heavy), ("walker", walker), ("walk", walk), ("dancer", dancer), ("dance", dance), ("speaker", speaker), ("crate", crate)); Frames(12); });
		Assert.Equal(new Vector3(0, -19.6f, 0), heavy.constantForce.force);
		Assert.Same(walk, animator.runtimeAnimatorController);
		Assert.True(animation.IsPlaying("dance"));
		Assert.Equal(2f, animation["dance"].speed);
		Assert.True(audio.isPlaying);
		string shot = Path.Combine(DataFolder, "Screenshot.png");
		Assert.True(File.Exists(shot));
		Assert.Contains(shot, log);

		// Dragging 200 pixels to the right, from x 540 to x 740, must carry the crate so that its
		// screen x ends at 740. That x is compared to one decimal place, while the crate's world y
		// stays 0.
		Player.Drag(new Vector2(540, 960), new Vector2(740, 960), 4);
		Frames(7);
		Assert.Equal(740f, Camera.main.WorldToScreenPoint(crate.transform.position).x, 1);
		Assert.Equal(0f, crate.transform.position.y);
	}

	[Fact]
	public void ValueLogicAndRelayNodesComputeAndPush()
	{
		var ball = new GameObject("Ball");
		// Within two frames the Logic tree prints its sum, a string and a y comparison. It also
		// stores 8 under the PlayerPrefs key scoreExb.
		string log = Log(() => { Tree("Logic", ("ball", ball)); Frames(2); });
		Assert.Contains("sum is eight", log);
		Assert.Contains("hello", log);
		Assert.Contains("y is ten", log);
		Assert.Equal(8, PlayerPrefs.GetInt("scoreExb"));
		// After twenty more frames the ball must stand exactly at (0, 10, 0).
		Frames(20);
		Assert.Equal(new Vector3(0, 10, 0), ball.transform.position);
	}

	[Fact]
	public void ValuesMathSplittersLerpsAndLookupsComputeAndPush()
	{
		var diffuse = Shader.Find("Diffuse");
		var beep = new AudioClip { name = "beep", length = 1f };
		var notes = Resources.Load<TextAsset>("BehaviorTrees/Load");
		BehaviorTree tree = null;
		// The output is split into trimmed lines, so each expected value below is matched as a
		// whole line rather than as a substring.
		string[] lines = Log(() => { tree = Tree("Logic2", ("shader", diffuse), ("sound", beep), ("notes", notes)); Frames(1); }).Split('\n').Select(l => l.Trim()).ToArray();
		Transform experience = tree.transform.parent;
		// The experience moves and gains children between the two captured runs. Only the second
		// run, twenty frames long, can see Sign and the Item objects.
		experience.localPosition = new Vector3(1, 2, 3);
		var sign = new GameObject("Sign");
		sign.transform.parent = experience;
		// Of the three children, two start with Item. The byPrefix list at the end holds Item1 and
		// Item2 in that order and leaves out Other.
		foreach (string name in new[] { "Item1", "Other", "Item2" }) new GameObject(name).transform.parent = experience;
		lines = lines.Concat(Log(() => Frames(20)).Split('\n').Select(l => l.Trim())).ToArray();
		// Except leaves any expected string that was not logged as its own line, so Assert.Empty
		// passes only when every value was printed. The year is taken from DateTime.Now while the
		// test runs.
		Assert.Empty(new[] { "bool is true", "strings match", "target not vertical", "2.5", "RGBA(1.000, 0.000, 0.000, 1.000)", "RGBA(255, 0, 0, 255)",
			"(3.0, 4.0)", "(1.0, 2.0, 3.0, 4.0)", DateTime.Now.Year.ToString(), "hi there", "90", "3.5", "(1.0, 1.0, 0.0)", "(6.0, 8.0)",
			"(0.5, 1.0, 1.5, 2.0)", "4", "(2.0, 2.5, 4.0, 7.0)", "(1.0, 2.0, 3.0)" }.Except(lines));
		// Assert.Single requires exactly one matching line. So over all twenty-one frames, step
		// one and step two are each printed once.
		Assert.Single(lines, "step one");
		Assert.Single(lines, "step two");
		Assert.Equal(7f, ((FloatValueNode)tree.data.FindNode("flerpOut")).value);
		Assert.Equal(new Vector2(3, 4), ((Vector2ValueNode)tree.data.FindNode("v2lerpOut")).value);
		Assert.Equal(new Vector4(1, 2, 3, 4), ((Vector4ValueNode)tree.data.FindNode("v4lerpOut")).value);
		// The asset outputs are checked with Assert.Same, so they must hand back the very objects
		// passed in as references.
		Assert.Same(diffuse, ((ShaderOutHook)tree.data.FindNode("shader").outputs["Shader"]).GetValue());
		Assert.Same(beep, ((AudioClipOutHook)tree.data.FindNode("sound").outputs["aud"]).GetAudioClip());
		Assert.Same(notes, ((TextAssetOutHook)tree.data.FindNode("notes").outputs["text"]).GetTextAsset());
		Assert.False(sign.activeSelf);
		Assert.Equal(new[] { "Item1", "Item2" }, ((ObjectListOutHook)tree.data.FindNode("byPrefix").outputs["objectList"]).GetObjectList().Select(o => o.name));
	}
}
