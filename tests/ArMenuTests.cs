using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UI.AppMenu.ArMenu;
using UI.Cards;
using UnityEngine;
using Xunit;

// The AR menu and the image review: the tiers opened by the AR state's menu button, the flashlight, the photo with its
// review (cancel, retake, save, print, share) and touch focus, as the host's clicks, drags and taps reach them.
public class ArMenuTests : PlayerTest
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public ArMenuTests()
	{
		Console.SetOut(TextWriter.Synchronized(log));
	}

	public override void Dispose()
	{
		base.Dispose();
		Console.SetOut(console);
	}

	// The splash's Scan button into the AR state, its menu closed.
	static ARMenu StartAr()
	{
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		StartApp();
		Assert.True(FramesUntil(() => UIManager.CurrentState == "Splash" && !UIManager.Transitioning));
		Click("Scan Button");
		Settle();
		Assert.Equal("AR", UIManager.CurrentState);
		ARMenu menu = UnityEngine.Object.FindObjectOfType<ARMenu>();
		Assert.Equal(ARMenuState.Closed, menu.state);
		return menu;
	}

	static bool Has(string name)
	{
		return GameObject.Find(name) != null;
	}

	static object Camera(string field)
	{
		return typeof(CameraDevice).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CameraDevice.Instance);
	}

	static CardBase Card(int id, string title)
	{
		return new GeneralCard(id, null, title, null, null, null, null, GlobalDataKeys.ShareType.NONE, null, false, false, null, null);
	}

	// The photo button's screenshot, then the review of it.
	static void TakePhoto(ARMenu menu)
	{
		if (menu.state == ARMenuState.Closed) Click("AR Menu Button");
		Settle();
		Click("Tier Photo");
		// The shutter sounds as the picture is taken.
		Assert.Equal("cameraShutter", GameObject.Find("One shot audio").GetComponent<AudioSource>().clip.name);
		Assert.True(FramesUntil(() => UIManager.CurrentState == "ShowPhoto" && !UIManager.Transitioning, 600));
		Settle();
	}

	[Fact]
	public void TiersOpenShareOneButtonPerCardRotateBySnappingAndStepBackDown()
	{
		ARMenu menu = StartAr();
		Click("AR Menu Button");
		Settle();
		Assert.Equal(ARMenuState.Tier1, menu.state);
		Assert.True(Has("Photo Button") && Has("Flashlight Button"));
		// Sharing is offered once there is an experience card.
		Assert.False(Has("Sharing Button"));
		string[] titles = { "Echo", "Alpha", "Delta", "Bravo", "Charlie" };
		for (int i = 0; i < titles.Length; i++) CardManager.experiences.Add(Card(i + 1, titles[i]));
		Settle();
		Assert.True(Has("Sharing Button"));

		Click("Tier Share");
		Settle();
		Assert.Equal(ARMenuState.Tier2, menu.state);
		Tier2 tier2 = UnityEngine.Object.FindObjectOfType<Tier2>();
		Assert.Equal(5, tier2.ButtonCount);
		CardTierButton[] buttons = tier2.GetComponentsInChildren<CardTierButton>();
		Assert.Equal(titles.OrderBy(t => t), buttons.Select(b => b.Card.Title).OrderBy(t => t));
		Assert.All(buttons, b => Assert.Equal(b.Card.Title, b.GetComponentInChildren<UILabel>().text));
		// Sorted by title: three visible, two steps (1/6 each) to scroll.
		Assert.Equal(0f, buttons.Single(b => b.Card.Title == "Alpha").targetLocalRotation);
		Assert.Equal(1f / 6f, buttons.Single(b => b.Card.Title == "Bravo").targetLocalRotation, 4);
		Assert.Equal(2f / 6f, tier2.RotationMax, 4);

		// A drag of about a quarter turn snaps to the nearest step; one far past the end stops at the last step.
		Player.Drag(new Vector2(300, 900), new Vector2(580, 900), 6);
		Frames(12);
		float steps = tier2.LocalRotation * 6f;
		Assert.True(tier2.LocalRotation > 0f, tier2.LocalRotation.ToString());
		Assert.Equal(Mathf.Round(steps), steps, 3);
		Player.Drag(new Vector2(0, 900), new Vector2(1000, 900), 6);
		Frames(12);
		Assert.Equal(2f / 6f, tier2.LocalRotation, 4);

		// Cards going below two take Tier2 back to Tier1.
		for (int i = 1; i < titles.Length; i++) CardManager.experiences.Remove(i);
		Settle();
		Assert.Equal(ARMenuState.Tier1, menu.state);

		// With one card, sharing opens that card; stepping back leaves it for Tier1, then Closed.
		Click("Tier Share");
		Settle();
		Assert.Equal(ARMenuState.Card, menu.state);
		Assert.Equal("Charlie", menu.card.Title);
		Assert.Equal("ARMenuCard", UIManager.CurrentState);
		Assert.False(Has("Tier1"));
		Click("AR Menu Button");
		Settle();
		Assert.Equal(ARMenuState.Tier1, menu.state);
		Assert.Equal("AR", UIManager.CurrentState);
		// Closing draws the tier's buttons in during its outro.
		Tier1 tier1 = UnityEngine.Object.FindObjectOfType<Tier1>();
		float open = tier1.Rotation;
		Click("AR Menu Button");
		Frames(3);
		Assert.True(tier1.Rotation < open / 2 && tier1.GetComponentsInChildren<TierButton>().All(b => b.targetLocalRotation < open / 2));
		Settle();
		Assert.Equal(ARMenuState.Closed, menu.state);
		Assert.False(Has("Tier1 Menu(Clone)"));
	}

	[Fact]
	public void FlashlightTogglesTheTorchAndPauseTurnsItOff()
	{
		ARMenu menu = StartAr();
		Click("AR Menu Button");
		Settle();
		UISprite icon = GameObject.Find("Flashlight Button").GetComponentInChildren<UISprite>();
		Assert.Equal("iconFlashlight", icon.spriteName);
		Click("Tier Flashlight");
		Assert.True((bool)Camera("torch"));
		Assert.Equal("iconFlashlightActive", icon.spriteName);
		Click("Tier Flashlight");
		Assert.False((bool)Camera("torch"));
		Assert.Equal("iconFlashlight", icon.spriteName);

		Click("Tier Flashlight");
		Player.Pause(true);
		Frames(1);
		Assert.False((bool)Camera("torch"));
		Player.Pause(false);
		Frames(1);
		Assert.Equal("iconFlashlight", icon.spriteName);
	}

	[Fact]
	public void PhotoIsReviewedSizedToTheScreenThenCancelOrRetakeReturnToAr()
	{
		ARMenu menu = StartAr();
		TakePhoto(menu);
		Assert.StartsWith(Application.persistentDataPath + "/screenshot", ReviewManager.PathToImageFile);
		Assert.True(File.Exists(ReviewManager.PathToImageFile));
		Assert.Equal(new[] { Screen.width, Screen.height }, new[] { ReviewManager.ReviewTexture.width, ReviewManager.ReviewTexture.height });
		UITexture image = GameObject.Find("Image").GetComponent<UITexture>();
		Assert.Same(ReviewManager.ReviewTexture, image.mainTexture);
		// Three quarters of the screen's height, at the picture's aspect.
		Assert.Equal(new[] { 810, 1440 }, new[] { image.width, image.height });
		Assert.Equal(new[] { -180f, -60f, 60f, 180f }, new[] { "Cancel", "Retake", "Save", "Share" }.Select(b => GameObject.Find(b + " Slot").transform.localPosition.x));
		Assert.True(GameObject.Find("GUI Camera").activeSelf);

		Click("Cancel Button");
		Settle();
		Assert.Equal("AR", UIManager.CurrentState);
		menu = UnityEngine.Object.FindObjectOfType<ARMenu>();
		Assert.Equal(ARMenuState.Closed, menu.state);

		TakePhoto(menu);
		Click("Retake Button");
		Settle();
		Assert.Equal("AR", UIManager.CurrentState);
		Assert.Equal(ARMenuState.Tier1, UnityEngine.Object.FindObjectOfType<ARMenu>().state);
		Assert.True(Has("Photo Button"));
	}

	[Fact]
	public void SaveHandsThePictureToTheBindingsAndShareUploadsThenOpensTheSharePanel()
	{
		ContentServer.Ensure();
		ARMenu menu = StartAr();
		TakePhoto(menu);
		Click("Save Button");
		Settle();
		Assert.Equal("AR", UIManager.CurrentState);
		Assert.Contains("SaveImage not implemented in Editor", log.ToString());

		TakePhoto(UnityEngine.Object.FindObjectOfType<ARMenu>());
		string picture = ReviewManager.PathToImageFile;
		Click("Share Button");
		Assert.False(GameObject.Find("Cancel Button").GetComponent<UIButton>().isEnabled);
		Assert.True(FramesUntil(() => log.ToString().Contains("Plugin Bindings: Show Share Panel: http://127.0.0.1:8480/"), 600));
		Assert.True(GameObject.Find("Cancel Button").GetComponent<UIButton>().isEnabled);
		// The panel shares the page the server made for the uploaded picture.
		string url = Line("Plugin Bindings: Show Share Panel: ").Split(' ')[0];
		Assert.Matches("^http://127.0.0.1:8480/screenshots/[0-9]+$", url);
		Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(ContentServer.Content + new Uri(url).AbsolutePath + ".png"));
	}

	[Fact]
	public void APrintReviewPrintsTheFullImageThroughTheBindings()
	{
		ARMenu menu = StartAr();
		TakePhoto(menu);
		string preview = ReviewManager.PathToImageFile;
		Click("Cancel Button");
		Settle();
		// As a card's print: its preview reviewed, its downloaded full image printed.
		File.Copy(preview, preview + ".full");
		ReviewManager.ShowReview(preview, "AR", UI.AppMenu.ImageReview.ReviewType.Print, preview + ".full");
		Assert.True(FramesUntil(() => UIManager.CurrentState == "ShowPrint" && !UIManager.Transitioning));
		Settle();
		// The editor's bindings hand the picture to the desktop's `open` command and log the line it answers.
		Click("Print Button");
		Assert.Contains("line:open: " + preview + ".full (" + new FileInfo(preview + ".full").Length + " bytes)", log.ToString());
		Settle();
		Assert.Equal("AR", UIManager.CurrentState);
	}

	[Fact]
	public void AShareUploadThatGetsNoAnswerRaisesTheUploadErrorAfterTenSeconds()
	{
		ARMenu menu = StartAr();
		TakePhoto(menu);
		// The picture is gone: the upload fails and the share waits for its answer in vain.
		File.Delete(ReviewManager.PathToImageFile);
		Click("Share Button");
		Frames(9 * 30);
		Assert.DoesNotContain("uploadError", log.ToString());
		Frames(2 * 30);
		Assert.Contains("Error System: Hard Error: uploadError", log.ToString());
		Assert.True(GameObject.Find("Cancel Button").GetComponent<UIButton>().isEnabled);
		Assert.Equal("ShowPhoto", UIManager.CurrentState);
	}

	[Fact]
	public void AShareUploadThatTheServerRefusesOpensNoSharePanel()
	{
		ARMenu menu = StartAr();
		TakePhoto(menu);
		// The app's server is down: a local port that nothing listens on.
		var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		closed.Start();
		ConfigurationManager.CurrentIdentity.BaseRequestURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		Click("Share Button");
		Assert.True(FramesUntil(() => log.ToString().Contains("Upload Screenshot At Path: Upload Failed!"), 600));
		Frames(5);
		Assert.DoesNotContain("Show Share Panel", log.ToString());
		Assert.False(GameObject.Find("Cancel Button").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void ATapFocusesOnceThenContinuouslyUnlessATargetIsTracked()
	{
		StartAr();
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, Camera("focusMode"));
		Player.Tap(540, 1200);
		Frames(2);
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, Camera("focusMode"));
		Frames(32);
		Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, Camera("focusMode"));
	}

	string Line(string marker)
	{
		string text = log.ToString();
		int at = text.IndexOf(marker, StringComparison.Ordinal) + marker.Length;
		return text.Substring(at, text.IndexOf('\n', at) - at);
	}
}
