/*
 * Xunit tests that put the app into its AR state and feed it tracking input through VuforiaHost
 * (found, lost, cloud results, camera images), then check which experiences of each target are
 * active, each target's tracking status and what reaches the console. Xunit builds a new instance
 * for each test, so the constructor clears the image tracker's cloud trackables and sends Console
 * output into a ConsoleLog for that test alone. Dispose undoes this in turn: it clears the camera
 * image, marks every trackable name used here as lost, runs the base cleanup and puts back the
 * console writer. The helpers read a trackable's Target through the private field of its
 * CoreTrackableEventHandler and count an experience as shown when its transition object is active
 * in the hierarchy.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// AR: scanners, targets with chapters and transitions, driven by the host's Vuforia input (found, lost, cloud, camera).
public class ARTests : PlayerTest
{
	/// <summary>
	/// Holds everything written to Console during one test; the QR code and redirect tests search
	/// its text for the "Present Web Page" line.
	/// </summary>
	readonly ConsoleLog console = new ConsoleLog();
	/// <summary>
	/// Taken before the constructor swaps the writer, so Dispose can restore it and later tests do
	/// not write into this test's log.
	/// </summary>
	readonly TextWriter previousOut = Console.Out;

	public ARTests()
	{
		// A new launch: the device's cloud trackables.
		ImageTracker tracker = TrackerManager.Instance.GetTracker<ImageTracker>();
		// With no image tracker there is nothing to clear, and the constructor carries on without
		// one.
		if (tracker != null) tracker.TargetFinder.ClearTrackables(true);
		Console.SetOut(console.Writer);
	}

	public override void Dispose()
	{
		Vuforia.VuforiaHost.SetCameraImage(null);
		// Each of these names is set found by some test here; marking all of them lost keeps a
		// found state from reaching the next test.
		foreach (string name in new[] { "poster", "flyer", "magazine", "showcase", "tree" }) Vuforia.VuforiaHost.SetFound(name, false);
		base.Dispose();
		// The console goes back only after base.Dispose, so output written during the base cleanup
		// still lands in this test's log.
		Console.SetOut(previousOut);
	}

	// The app in AR once the QCAR data set and its targets are loaded.
	static ApplicationManager StartAR()
	{
		ContentServer.Ensure();
		ApplicationManager app = StartApp();
		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.AR);
		// AR counts as ready only when both bundled targets, poster and flyer, have their handlers
		// and cloud recognition is running; a false result from FramesUntil fails the test here
		// rather than later in a less clear assert.
		Assert.True(FramesUntil(() => TargetOf("poster") != null && TargetOf("flyer") != null && PluginFactory.TrackerManager.IsCloudRecognitionActive()));
		return app;
	}

	static Target TargetOf(string trackable)
	{
		GameObject go = GameObject.Find(trackable);
		CoreTrackableEventHandler handler = go != null ? go.GetComponent<CoreTrackableEventHandler>() : null;
		// Null when the object or its handler is missing. The field is read by name, so if it is
		// renamed GetField returns null and the GetValue call throws NullReferenceException.
		return handler == null ? null : (Target)typeof(CoreTrackableEventHandler).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(handler);
	}

	static bool Shown(Target target, string experience)
	{
		GameObject go = target.Experiences[experience].transitionGameObject;
		// A transition object that exists but sits under an inactive parent counts as not shown,
		// because activeInHierarchy is checked rather than activeSelf.
		return go != null && go.activeInHierarchy;
	}

	static bool Found(string trackable, Target target, string experience)
	{
		Vuforia.VuforiaHost.SetFound(trackable, true);
		// Found marks the trackable found, then waits for the experience with a limit of 900
		// passed to FramesUntil, larger than the default the other waits use.
		return FramesUntil(() => Shown(target, experience), 900);
	}

	[Fact]
	public void ARStateStartsAndStopsCamerasTrackersAndCloudRecognition()
	{
		StartAR();
		Assert.True(ApplicationManager.ObjectCamera.enabled);
		// The mask holds only the background layer's bit: for a layer index of 8, 1 << 8 gives
		// 256.
		Assert.Equal(1 << LayerMask.NameToLayer(GlobalDataKeys.Layers.BACKGROUND_CAMERA_LAYER), ApplicationManager.BackgroundCamera.cullingMask);
		Assert.True(PluginFactory.TrackerManager.IsImageTrackerActive());
		Target poster = TargetOf("poster");
		Assert.True(Found("poster", poster, "cube"));

		UIManager.ChangeApplicationState(ApplicationManager.ApplicationState.Menu);
		// Two frames let the state change reach the cameras and trackers before they are checked.
		Frames(2);
		Assert.False(ApplicationManager.ObjectCamera.enabled);
		Assert.Equal(0, ApplicationManager.BackgroundCamera.cullingMask);
		Assert.False(PluginFactory.TrackerManager.IsImageTrackerActive());
		Assert.False(PluginFactory.TrackerManager.IsCloudRecognitionActive());
		// Leaving AR also sets a target that was being tracked back to Untracked.
		Assert.Equal(Targets.TrackingStatus.Untracked, poster.CurrentTrackingStatus);
	}

	[Fact]
	public void ImageTargetFoundLostFoundAgainAndTheCacheEvictsTheOldTarget()
	{
		StartAR();
		Target poster = TargetOf("poster");
		Assert.True(Found("poster", poster, "cube"));
		Assert.Equal(Targets.TrackingStatus.Tracking, poster.CurrentTrackingStatus);
		// Cloud recognition is off while a target is being tracked and, as the next block checks,
		// comes back on once it is lost.
		Assert.False(PluginFactory.TrackerManager.IsCloudRecognitionActive());

		Vuforia.VuforiaHost.SetFound("poster", false);
		Assert.True(FramesUntil(() => !Shown(poster, "cube")));
		Assert.Equal(Targets.TrackingStatus.Untracked, poster.CurrentTrackingStatus);
		Assert.True(PluginFactory.TrackerManager.IsCloudRecognitionActive());

		Assert.True(Found("poster", poster, "cube"));
		// Finding the same target again starts it over on its first chapter with nothing to go
		// back to.
		Assert.False(poster.CanGoBack());
		Vuforia.VuforiaHost.SetFound("poster", false);
		// Two frames let the poster's loss take effect before the flyer is found, so the poster is
		// untracked when the cache has to make room.
		Frames(2);

		// The cache holds one target: finding the flyer disposes the untracked poster.
		Target flyer = TargetOf("flyer");
		Vuforia.VuforiaHost.SetFound("flyer", true);
		Assert.True(FramesUntil(() => flyer.CurrentTrackingStatus == Targets.TrackingStatus.Tracking));
		Assert.Equal(Targets.TrackingStatus.Unloaded, poster.CurrentTrackingStatus);
	}

	[Fact]
	public void CloudResultCreatesATargetFromTheServersJsonAndTracksIt()
	{
		StartAR();
		Assert.True(Vuforia.VuforiaHost.CloudResult("magazine", "magazine", ""));
		Assert.True(FramesUntil(() => TargetOf("magazine") != null && TargetOf("magazine").CurrentTrackingStatus == Targets.TrackingStatus.Tracking));
		Target magazine = TargetOf("magazine");
		// A target made from a cloud result records VWSTargetData as its origin, unlike the
		// bundled poster and flyer.
		Assert.Equal(typeof(VWSTargetData), magazine.OriginType);
		Assert.True(FramesUntil(() => Shown(magazine, "cube")));
		Assert.False(PluginFactory.TrackerManager.IsCloudRecognitionActive());
	}

	// The cap is one target: a target lost to extended tracking keeps its place when it is found again, and gives it
	// up to a new target.
	[Fact]
	public void AnExtendedTrackedTargetIsFoundAgainOrGivesWayToANewTarget()
	{
		StartAR();
		Assert.True(Vuforia.VuforiaHost.CloudResult("magazine", "magazine", ""));
		Assert.True(FramesUntil(() => TargetOf("magazine") != null && Shown(TargetOf("magazine"), "cube")));
		Target magazine = TargetOf("magazine");
		// The cube is taken before the target is lost, so the later cube != null check shows the
		// same object lived through extended tracking and was not destroyed.
		GameObject cube = Created(magazine, "cube");
		Vuforia.VuforiaHost.SetFound("magazine", false);
		Assert.True(FramesUntil(() => magazine.CurrentTrackingStatus == Targets.TrackingStatus.ExtendedTracking));
		Vuforia.VuforiaHost.SetFound("magazine", true);
		Assert.True(FramesUntil(() => magazine.CurrentTrackingStatus == Targets.TrackingStatus.Tracking));
		Frames(2);
		Assert.True(cube != null && Shown(magazine, "cube"));

		Vuforia.VuforiaHost.SetFound("magazine", false);
		Assert.True(FramesUntil(() => magazine.CurrentTrackingStatus == Targets.TrackingStatus.ExtendedTracking));
		// Finding a second target while the magazine is only in extended tracking makes the
		// magazine give up its place and be unloaded.
		Assert.True(Found("poster", TargetOf("poster"), "cube"));
		Assert.Equal(Targets.TrackingStatus.Unloaded, magazine.CurrentTrackingStatus);
	}

	// The tracker gives a cloud target its size: its slideshow is its region times that size (2x1 narrowed to the aspect
	// ratio 1: 100 in the slideshow's 0.01 units) and shows its first image.
	[Fact]
	public void ACloudTargetsSizeReachesItsRegionExperiences()
	{
		StartAR();
		Assert.True(Vuforia.VuforiaHost.CloudResult("showcase", "showcase", "", 2f, 1f));
		Assert.True(FramesUntil(() => TargetOf("showcase") != null && Shown(TargetOf("showcase"), "bundle"), 900));
		Target showcase = TargetOf("showcase");
		// Chapter 3 of this target holds the slides experience; the wait below allows up to 600
		// frames for it to build its sprite.
		showcase.ChangeChapterIndex(3);
		Assert.True(FramesUntil(() => Shown(showcase, "slides") && Created(showcase, "slides") != null && Created(showcase, "slides").GetComponentInChildren<UISprite>() != null, 600));
		GameObject slideshow = Created(showcase, "slides");
		Assert.Equal(100, slideshow.GetComponentInChildren<UISprite>().width);
		UITexture first = slideshow.GetComponentInChildren<UIGrid>().GetComponentsInChildren<UITexture>()[0];
		Assert.True(first.gameObject.activeInHierarchy);
		Assert.Equal(8, first.mainTexture.width);
	}

	// A bundle whose behaviour tree names the bundle's own object by nodeID: the instance's tree holds that instance, and a
	// tap on it (the screen's centre, where the tracker poses the target) fires the tree's touch trigger, which changes
	// the chapter.
	[Fact]
	public void ABundlesTreeReachesTheObjectItReferences()
	{
		StartAR();
		Assert.True(Vuforia.VuforiaHost.CloudResult("tree", "tree", ""));
		Assert.True(FramesUntil(() => TargetOf("tree") != null && Shown(TargetOf("tree"), "tree"), 900));
		Target tree = TargetOf("tree");
		GameObject bundle = Created(tree, "tree");
		// Assert.Same compares references, so the tree must hold the instantiated bundle object
		// itself, not a copy or the prefab.
		Assert.Same(bundle, bundle.GetComponent<BehaviorTree>().objectReferenceDataList[0].objectReference);
		Settle();
		// The centre of the screen at (540, 960) implies a 1080 by 1920 screen.
		Player.Tap(540f, 960f);
		Assert.True(FramesUntil(() => Shown(tree, "cube"), 600));
	}

	static GameObject Created(Target target, string experience)
	{
		Transform transition = target.Experiences[experience].transitionGameObject.transform;
		// The experience's object is the first child of its transition object; null means it has
		// not been created yet.
		return transition.childCount > 0 ? transition.GetChild(0).gameObject : null;
	}

	[Fact]
	public void QRCodeInFrontOfTheCameraOpensItsURL()
	{
		StartAR();
		string picture = Path.Combine(DataFolder, "qr.png");
		// The code points at the local content server's ping.txt, so the test only needs the
		// decoded URL to show up in the console.
		WriteQRCode("http://127.0.0.1:8480/ping.txt", picture);
		Assert.True(Vuforia.VuforiaHost.SetCameraImage(picture));
		// Limited to 200 frames, so the camera image must be decoded and the URL opened within
		// that many.
		Assert.True(FramesUntil(() => console.ToString().Contains("Plugin Bindings: Present Web Page: http://127.0.0.1:8480/ping.txt"), 200));
	}

	[Fact]
	public void ChaptersChangeGoBackAndRedirectWithTheirSettings()
	{
		StartAR();
		Target poster = TargetOf("poster");
		Assert.True(Found("poster", poster, "cube"));
		Assert.True(ApplicationManager.DefaultLight.enabled);

		poster.ChangeChapterIndex(1);
		Assert.True(FramesUntil(() => Shown(poster, "sphere") && !Shown(poster, "cube") && !ApplicationManager.DefaultLight.enabled));
		Assert.True(poster.CanGoBack());

		poster.Redirect("back://", "2");
		Assert.True(FramesUntil(() => Shown(poster, "cube") && !Shown(poster, "sphere") && ApplicationManager.DefaultLight.enabled));

		poster.Redirect("chapter://1", "1");
		Assert.True(FramesUntil(() => Shown(poster, "sphere")));
		poster.Redirect("127.0.0.1:8480/ping.txt", "2");
		Assert.Contains("Plugin Bindings: Present Web Page: http://127.0.0.1:8480/ping.txt", console.ToString());
	}

	[Fact]
	public void ARedirectExperienceMovesOnAndPersistKeepsExperiencesWhenLost()
	{
		StartAR();
		Target flyer = TargetOf("flyer");
		// Chapter 0 holds a redirect to chapter 1, whose experience flips in.
		Assert.True(Found("flyer", flyer, "sphere"));
		Assert.True(FramesUntil(() => !Shown(flyer, "cube") && !ApplicationManager.DefaultLight.enabled));

		Target poster = TargetOf("poster");
		Vuforia.VuforiaHost.SetFound("flyer", false);
		Assert.True(FramesUntil(() => flyer.CurrentTrackingStatus == Targets.TrackingStatus.Untracked));
		Assert.True(Found("poster", poster, "cube"));
		poster.ChangeChapterIndex(1);
		Assert.True(FramesUntil(() => Shown(poster, "sphere") && !Shown(poster, "cube")));
		Vuforia.VuforiaHost.SetFound("poster", false);
		Assert.True(FramesUntil(() => poster.CurrentTrackingStatus == Targets.TrackingStatus.Untracked));
		// Ten frames after the loss the sphere is still active, so this chapter's experience stays
		// when its target is lost.
		Frames(10);
		Assert.True(Shown(poster, "sphere"));
	}

	static void WriteQRCode(string text, string path)
	{
		// The writer is asked for 200 by 200; the texture takes its size from the matrix it
		// returns.
		ZXing.Common.BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
		var texture = new Texture2D(matrix.Width, matrix.Height);
		var pixels = new Color32[matrix.Width * matrix.Height];
		for (int y = 0; y < matrix.Height; y++)
			for (int x = 0; x < matrix.Width; x++)
				pixels[y * matrix.Width + x] = matrix[x, y] ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
		// The array holds exactly width*height entries, the least SetPixels32 accepts.
		texture.SetPixels32(pixels);
		File.WriteAllBytes(path, texture.EncodeToPNG());
	}
}
