using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Experiences: a target from the server stand-in, its chapters' experiences created, activated and ended by the target's
// own chapter controller, as a found target runs them (bundle, video, audio, image and launch button, redirect,
// YouTube/Vimeo, slideshow); taps through the player's pointer or NGUI clicks.
public class ExperienceTests : PlayerTest
{
	readonly ConsoleLog log = new ConsoleLog();
	readonly TextWriter console = Console.Out;
	ApplicationManager app;
	Target target;

	public ExperienceTests()
	{
		Console.SetOut(log.Writer);
	}

	public override void Dispose()
	{
		if (target != null) target.Dispose();
		base.Dispose();
		Console.SetOut(console);
	}

	// The target downloaded and found in front of the object camera (its face towards the camera), at chapter 0.
	Target Found()
	{
		ContentServer.Ensure();
		app = StartApp();
		bool done = false;
		IOManager.DownloadTarget("showcase", (t, url, error) => { Assert.Null(error); target = t; done = true; });
		Assert.True(FramesUntil(() => done, 600));
		var trackable = new GameObject("showcase");
		trackable.transform.position = new Vector3(0f, 0f, 5f);
		trackable.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		target.Init(trackable, typeof(QCARTargetData), new Vector2(2f, 1f), null);
		target.RegisterWithAnalytics(app.AnalyticsReporter, app.AnalyticsReporter, app.AnalyticsReporter, app.AnalyticsReporter);
		target.Activate(null);
		return target;
	}

	bool Shown(string experience)
	{
		GameObject go = target.Experiences[experience].transitionGameObject;
		return go != null && go.activeInHierarchy && go.transform.GetChild(0).gameObject.activeSelf;
	}

	GameObject Created(string experience)
	{
		return target.Experiences[experience].transitionGameObject.transform.GetChild(0).gameObject;
	}

	void Chapter(int index, string experience)
	{
		target.ChangeChapterIndex(index);
		Assert.True(FramesUntil(() => Shown(experience), 600));
	}

	// A tap of the player's pointer on the collider of an object, as the object camera sees it.
	static void Tap(GameObject go)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
		Player.Tap(screen.x, screen.y);
		Frames(4);
	}

	bool Logged(string text)
	{
		return FramesUntil(() => { app.AnalyticsManager.ForceEventFlush(); return log.ToString().Contains(text); }, 200);
	}

	static MediaPlayer Media(GameObject go)
	{
		return go.GetComponent<MediaPlayer>();
	}

	[Fact]
	public void BundleIsInstantiatedOnTheTargetRunsItsComponentsAndGoesWithTheTarget()
	{
		Found();
		Assert.True(FramesUntil(() => Shown("bundle"), 600));
		GameObject bundle = Created("bundle");
		Assert.Equal("showcase", bundle.transform.parent.parent.name);
		Assert.True(bundle.transform.localPosition == new Vector3(0.5f, 0f, 0f));
		Assert.True(bundle.transform.localScale == new Vector3(0.5f, 0.5f, 0.5f));
		Assert.Equal(90f, bundle.transform.localEulerAngles.y, 3);

		// Its touch trigger fires its chapter reactor, which got the experience's handler: the target goes to chapter 2.
		Tap(bundle);
		Assert.True(FramesUntil(() => Shown("video"), 600));
		Assert.False(bundle.activeSelf);

		target.Dispose();
		target = null;
		Frames(1);
		Assert.False(bundle);
	}

	[Fact]
	public void VideoAutoPlaysPausesByTouchAndItsEndMenuReplaysAndRedirects()
	{
		Found();
		Chapter(1, "video");
		GameObject video = Created("video");
		MediaPlayer player = Media(video);
		Renderer renderer = video.GetComponent<Renderer>();
		Assert.Equal(new[] { "Video (Instance)", "Border (Instance)" }, renderer.materials.Select(m => m.name));
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.PLAYING));
		Assert.Equal(2f, player.Length, 3);
		Assert.NotNull(renderer.materials[0].GetTexture("_MainTex"));
		// After its warm-up frames the video shows in place of the keyframe, and the button shows "pause".
		Assert.True(FramesUntil(() => renderer.materials[0].GetFloat("_Alpha") == 1f));

		Assert.True(UICamera.Click("Play Pause"));
		Assert.Equal(AVideoPlayerHelper.MediaState.PAUSED, player.GetState());
		Assert.True(UICamera.Click("Play Pause"));
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.PLAYING));

		// The end menu takes clicks only once the video has ended; then Replay plays it again.
		Assert.False(GameObject.Find("Menu Replay").GetComponent<VideoPlayerInternal.MenuButton>().enabled);
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.REACHED_END, 200));
		Assert.True(Logged("video_played"));
		Assert.True(Logged("reason_stopped, \"ReachedEnd\""));
		Assert.True(Logged("pause_count, 1"));
		Frames(2);
		// The video has faded out at its end, and fades in again on Replay.
		Assert.Equal(0f, renderer.materials[0].GetFloat("_Alpha"));
		Assert.True(GameObject.Find("Menu Replay").GetComponent<VideoPlayerInternal.MenuButton>().enabled);
		Assert.True(UICamera.Click("Menu Replay"));
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.PLAYING));
		Assert.True(FramesUntil(() => renderer.materials[0].GetFloat("_Alpha") == 1f));

		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.REACHED_END, 200));
		Frames(2);
		Assert.True(UICamera.Click("Menu Redirect"));
		Assert.True(FramesUntil(() => Shown("audio"), 600));
	}

	[Fact]
	public void PausedVideoShowsItsKeyframePlaysOnTapAndReplaysAtTheEndBesideATappableLaunchButton()
	{
		Found();
		Chapter(7, "paused");
		GameObject video = Created("paused");
		MediaPlayer player = Media(video);
		Material[] materials = video.GetComponent<Renderer>().materials;
		Assert.Equal(new[] { "Video (Instance)", "KeyFrame (Instance)" }, materials.Select(m => m.name));
		Assert.Equal(8, materials[1].GetTexture("_MainTex").width);
		Assert.Equal(1f, materials[1].GetFloat("_Alpha"));
		Frames(10);
		Assert.NotEqual(AVideoPlayerHelper.MediaState.PLAYING, player.GetState());

		Assert.True(UICamera.Click("Play Pause"));
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.PLAYING));
		Assert.True(FramesUntil(() => materials[0].GetFloat("_Alpha") == 1f && materials[1].GetFloat("_Alpha") == 0f));
		// Replay at the end: it plays again from the start.
		Assert.True(Logged("video_played"));
		Assert.True(Logged("ReachedEnd"));
		Assert.Equal(AVideoPlayerHelper.MediaState.PLAYING, player.GetState());

		// The launch button: its image on a quad; a tap redirects to its web page.
		GameObject button = Created("button");
		Assert.Equal(16, button.GetComponent<Renderer>().materials[1].GetTexture("_MainTex").width);
		Tap(button);
		Assert.True(Logged("Present Web Page: http://www.example.org/launch"));
	}

	[Fact]
	public void AudioPlaysReportsAndRedirectsAtItsEnd()
	{
		Found();
		Chapter(2, "audio");
		MediaPlayer player = Media(Created("audio"));
		Assert.Equal(0.5f, player.Length, 3);
		Assert.True(FramesUntil(() => Shown("slides"), 600));
		Assert.True(Logged("audio_played"));
		Assert.True(Logged("ReachedEnd"));
	}

	[Fact]
	public void SlideshowShowsItsImagesInTurnAndRedirectsAfterTheLast()
	{
		Found();
		Chapter(3, "slides");
		GameObject slideshow = Created("slides");
		UIGrid grid = slideshow.GetComponentInChildren<UIGrid>();
		UITexture[] slides = grid.GetComponentsInChildren<UITexture>();
		Assert.Equal(new[] { 8, 16 }, slides.Select(s => s.mainTexture.width));
		// A 1x1 frame (the region's 2x1, narrowed to the aspect ratio 1) in the slideshow's 0.01 units; the 2:1 image fits its width.
		Assert.Equal(100, slideshow.GetComponentInChildren<UISprite>().width);
		Assert.Equal(new[] { 100, 50 }, new[] { slides[1].width, slides[1].height });

		UICenterOnChild center = grid.GetComponent<UICenterOnChild>();
		Assert.True(FramesUntil(() => center.centeredObject == slides[1].gameObject, 30));
		Assert.True(FramesUntil(() => Shown("image"), 60));
	}

	[Fact]
	public void RedirectYouTubeAndVimeoPresentOnActivation()
	{
		Found();
		Assert.True(FramesUntil(() => Shown("bundle"), 600));
		target.ChangeChapterIndex(5);
		Assert.True(Logged("Present Web Page: http://www.example.org/page"));
		target.ChangeChapterIndex(6);
		Assert.True(Logged("Present Youtube: abc123XYZ"));
		Assert.True(Logged("Present Vimeo: 76979871"));
	}

	[Fact]
	public void HandlerReachesSubscribersUnderTheExperienceUIRootAndForwardsToTheTarget()
	{
		Found();
		Assert.True(FramesUntil(() => Shown("bundle"), 600));
		// The experience UI root of the AR views, with a reactor in it.
		GameObject root = ExperienceUI.GetExperienceRoot() ?? new GameObject("Experience UI Root");
		var reactorGo = new GameObject("Open Page");
		reactorGo.transform.parent = root.transform;
		OpenWebviewReactor reactor = reactorGo.AddComponent<OpenWebviewReactor>();
		reactor.url = "http://www.example.org/from-ui";
		ExperienceHandler handler = Created("bundle").GetComponent<ExperienceHandler>();
		handler.GatherSubscribers();
		reactor.Fire();
		Assert.True(Logged("Present Web Page: http://www.example.org/from-ui"));

		handler.ShowSharePanel("http://www.example.org/share", "look", "", GlobalDataKeys.ShareType.NONE, false);
		Assert.True(Logged("Show Share Panel: http://www.example.org/share look"));

		Assert.False(handler.CanGoBack());
		handler.ChangeChapter(1);
		Assert.True(FramesUntil(() => Shown("video"), 600));
		Assert.True(handler.IsChapterReady(1));
		Assert.True(handler.CanGoBack());
		handler.Back();
		Assert.True(FramesUntil(() => Shown("bundle"), 600));
	}

	[Fact]
	public void VideoPausesWhileItsTargetIsLostAndCountsTheLoss()
	{
		Found();
		Chapter(1, "video");
		GameObject video = Created("video");
		MediaPlayer player = Media(video);
		Assert.True(FramesUntil(() => video.GetComponent<Renderer>().materials[0].GetFloat("_Alpha") == 1f));

		target.Deactivate();
		Frames(3);
		Assert.Equal(AVideoPlayerHelper.MediaState.PAUSED, player.GetState());
		target.Activate(null);
		Assert.True(FramesUntil(() => player.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 10));
		Assert.True(Logged("video_played"));
		Assert.True(Logged("target_loss_count, 1"));
		Assert.True(Logged("pause_count, 0"));
	}
}
