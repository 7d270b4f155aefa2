/*
 * Brings the app from the splash into the carousel against the local content server, then finds
 * lists and card elements by scene path and asserts on their IDs, layout, labels and sub-buttons.
 * Each test calls StartCarousel first. Open, Flip and Click then wait frame by frame, so each step
 * begins only after input unlocks and flips, content loading and UI transitions have settled.
 * Output swaps Console.Out for the length of one action to catch what a click logs. The tests that
 * rewrite or delete the stream file put its original text back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using UI.AppMenu.Carousel;
using UI.Cards;
using UI.Cards.Element;
using UI.Cards.Element.Header;
using UI.Cards.Lists;
using UnityEngine;
using Xunit;

// Cards and favourites: the card stream from the server stand-in into the carousel's lists, opening, flipping and
// closing a card, its sub-menu buttons, favourites across a restart and the video thumbnail, as the host's clicks reach them.
public class CardTests : PlayerTest
{
	/// <summary>
	/// Scene path prefix of the carousel's lists. CardPath and the empty-card lookups append
	/// "&lt;index&gt; &lt;type&gt;/..." to it, as in "0 Discover" or "1 Favorites".
	/// </summary>
	const string Lists = "Element Root/CarouselMenu(Clone)/Card Lists/Lists/";
	/// <summary>
	/// The card stream the content server serves. Tests edit it to drive the refresh and failure
	/// paths.
	/// </summary>
	static readonly string Stream = Path.Combine(ContentServer.Content, "cards", "mobile_app", "1.json");

	/// <summary>
	/// Marks the intro as shown so the splash comes up directly, clicks Start, and waits up to 600
	/// frames for the Discover list to exist and accept header clicks with no transition running.
	/// Later Open calls depend on that gate.
	/// </summary>
	static ApplicationManager StartCarousel()
	{
		ContentServer.Ensure();
		PlayerPrefs.SetInt(UIManager.INTRO_SHOWN_KEY, 1);
		ApplicationManager app = StartApp();
		Assert.True(FramesUntil(() => UIManager.CurrentState == "Splash" && !UIManager.Transitioning));
		Assert.True(UICamera.Click("Start Button"));
		Assert.True(FramesUntil(() => List(CardColumnType.Discover) != null && List(CardColumnType.Discover).HeaderCanOpenCard() && !UIManager.Transitioning, 600));
		return app;
	}

	static CardList List(CardColumnType type)
	{
		// Null until a list of that type has spawned, which is what the waits poll for.
		return UnityEngine.Object.FindObjectsOfType<CardList>().FirstOrDefault(l => l.listType == type);
	}

	static int[] Ids(CardColumnType type)
	{
		// Counts only elements that hold a card, so empty placeholders are left out. The IDs are
		// sorted ascending, so comparisons ignore layout order.
		return List(type).GetComponentsInChildren<CardElement>().Where(e => e.card != null).Select(e => e.card.ID).OrderBy(id => id).ToArray();
	}

	static string CardPath(CardColumnType type, int id)
	{
		// Example: with Discover cast to 0 (matching the "0 Discover" paths used below),
		// CardPath(Discover, 101) is Lists + "0 Discover/Offset/Scroll View/Table/Discover ~ Card
		// ~ 101/Card Element(Clone)".
		return Lists + (int)type + " " + type + "/Offset/Scroll View/Table/" + type + " ~ Card ~ " + id + "/Card Element(Clone)";
	}

	static CardElement Element(CardColumnType type, int id)
	{
		GameObject go = GameObject.Find(CardPath(type, id));
		// Null while the element is not spawned or has been destroyed, so callers can poll on it.
		return go == null ? null : go.GetComponent<CardElement>();
	}

	// After the input lock of any running transition (card intros lock it too).
	static void Click(string name)
	{
		// Transitions disable the GUI camera's UICamera as an input lock, and a click sent during
		// the lock would be lost. A false result from UICamera.Click means nothing by that name
		// was found. The one frame afterwards lets the click's handlers run.
		Assert.True(FramesUntil(() => GameObject.Find("GUI Camera").GetComponent<UICamera>().enabled));
		Assert.True(UICamera.Click(name), "no " + name);
		Frames(1);
	}

	static bool Settled(CardElement card)
	{
		// A card counts as settled when no flip is running, its content is not loading and no UI
		// transition is under way.
		return !card.FlipAnimation.IsTransitioning && !card.LoadingContent && !UIManager.Transitioning;
	}

	// A header click: the other cards close, the card's content loads and it opens on its front.
	static CardElement Open(CardColumnType type, int id)
	{
		// Waits until the element exists, holds its card and the list accepts header opening, so
		// the click below is not ignored.
		Assert.True(FramesUntil(() => Element(type, id) != null && Element(type, id).card != null && List(type).HeaderCanOpenCard(), 600));
		CardElement card = Element(type, id);
		Click(CardPath(type, id) + "/Header");
		// The ID count dropping to one confirms that the list's other cards have closed around the
		// opened one.
		Assert.True(FramesUntil(() => card.FlipAnimation.State == CardState.Front && Settled(card) && Ids(type).Length == 1, 600));
		Frames(10);
		return card;
	}

	static void Flip(CardElement card, CardState to)
	{
		// The path is rebuilt from the card's own list type and ID, so it works in any column.
		Click(CardPath(card.List.listType, card.card.ID) + "/Header/Flip Button");
		Assert.True(FramesUntil(() => card.FlipAnimation.State == to && Settled(card)));
	}

	static string[] Buttons(CardElement card)
	{
		// Only active children count. The letter prefixes in the names fix the sorted order, and
		// numeric names such as linked card IDs sort ahead of them.
		return card.SubButtons.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).OrderBy(n => n).ToArray();
	}

	static string Output(Action action)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		// The finally block restores the console even if the action throws. Only output written
		// while the action runs synchronously is captured.
		try { action(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	static float Y(CardColumnType type, int id)
	{
		// Local y of the card's table cell. A larger value means higher in the list, which the
		// rank checks compare.
		return GameObject.Find(CardPath(type, id)).transform.parent.localPosition.y;
	}

	[Fact]
	public void StreamFillsDiscoverAndOffersByRankWithThumbnailsAndNewIdsAreAdded()
	{
		string original = File.ReadAllText(Stream);
		try
		{
			StartCarousel();
			// Waits for the full stream: 6 Discover and 2 Offers cards.
			Assert.True(FramesUntil(() => Ids(CardColumnType.Discover).Length == 6 && Ids(CardColumnType.Offers).Length == 2, 600));
			Assert.Equal(new[] { 101, 102, 103, 104, 105, 106 }, Ids(CardColumnType.Discover));
			Assert.Equal(new[] { 201, 202 }, Ids(CardColumnType.Offers));
			Assert.Empty(Ids(CardColumnType.Favorites));
			// The table lays the cards out top-down by rank: 102, 103, 101, 104, 105, 106.
			int[] byRank = { 102, 103, 101, 104, 105, 106 };
			// Each card in byRank must sit strictly above the next one.
			for (int i = 1; i < byRank.Length; i++) Assert.True(Y(CardColumnType.Discover, byRank[i - 1]) > Y(CardColumnType.Discover, byRank[i]), "rank " + i);
			Assert.True(Y(CardColumnType.Offers, 202) > Y(CardColumnType.Offers, 201));
			Assert.Equal("Statue in 4D", GameObject.Find(CardPath(CardColumnType.Discover, 101) + "/Header/Title").GetComponent<UILabel>().text);
			// The thumbnails of the visible cards are downloaded and shown.
			Assert.True(FramesUntil(() => List(CardColumnType.Discover).GetComponentsInChildren<Thumbnail>().All(t => t.loaded), 300));
			Texture thumb = GameObject.Find(CardPath(CardColumnType.Discover, 101) + "/Header/Thumb Fade/Thumbnail").GetComponent<UITexture>().mainTexture;
			Assert.Equal(64, thumb.width);

			// A refresh (the app coming back from a pause) with a new id adds its card.
			File.WriteAllText(Stream, original.Replace("\"id\": 106", "\"id\": 107"));
			Player.Pause(true);
			Player.Pause(false);
			Assert.True(FramesUntil(() => Ids(CardColumnType.Discover).Contains(107), 300));
			// The refreshed manager holds 107 and no longer 106, so the refresh drops IDs missing
			// from the new stream as well as adding new ones.
			Assert.True(CardManager.discover.Contains(107) && !CardManager.discover.Contains(106));
		}
		finally { File.WriteAllText(Stream, original); }
	}

	[Fact]
	public void StreamThatFailsIsAskedAgainWhenConnectivityReturns()
	{
		string original = File.ReadAllText(Stream);
		try
		{
			// With the stream gone the first fetch fails, leaving Discover empty with its
			// placeholder label.
			File.Delete(Stream);
			StartCarousel();
			Frames(30);
			Assert.Empty(CardManager.discover.cards);
			Assert.True(FramesUntil(() => GameObject.Find(Lists + "0 Discover/Offset/Scroll View/Table/Empty Card/Elements") != null));
			Assert.Equal("There is nothing to discover yet.", GameObject.Find(Lists + "0 Discover/Offset/Scroll View/Table/Empty Card/Elements").GetComponent<UILabel>().text);

			// The failure leaves the card manager waiting for the connectivity to come back.
			var provider = UnityEngine.Object.FindObjectOfType<ConnectivityProvider>();
			var changed = typeof(ConnectivityProvider).GetField("connectivityChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// Reads the private connectivityChanged delegate by reflection and waits until a
			// CardManager handler is subscribed. Reachability changes made before that would go
			// unnoticed.
			Assert.True(FramesUntil(() => changed.GetValue(provider) is Delegate d && d.GetInvocationList().Any(h => h.Target is CardManager), 300));
			// Reports no network for 45 frames, restores the file, then clears the variable. The
			// file must be back before reachability returns, so the retried fetch finds it.
			Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
			Frames(45);
			File.WriteAllText(Stream, original);
			Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", null);
			Assert.True(FramesUntil(() => Ids(CardColumnType.Discover).Length == 6, 600));
		}
		finally
		{
			// Cleared again here in case an assertion failed while the variable was still set.
			Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", null);
			File.WriteAllText(Stream, original);
		}
	}

	[Fact]
	public void HeaderOpensTheCardWithItsContentWhichFlipsAndTheBackKeyCloses()
	{
		StartCarousel();
		CardElement card = Open(CardColumnType.Discover, 101);
		Assert.Equal("CarouselMenuCard", UIManager.CurrentState);
		Transform content = card.ContentController.transform.Find("ContentARCard(Clone)");
		Assert.NotNull(content);
		Assert.Equal("Point the camera at the statue.", content.Find("Front/Description").GetComponent<UILabel>().text);
		Assert.True(FramesUntil(() => content.Find("Front/Image").GetComponent<UITexture>().mainTexture != null));
		Assert.Equal(160, content.Find("Front/Image").GetComponent<UITexture>().mainTexture.width);
		Assert.True(content.Find("Front").gameObject.activeSelf);
		Assert.False(content.Find("Back").gameObject.activeSelf);

		Flip(card, CardState.Back);
		Assert.True(content.Find("Back").gameObject.activeSelf);
		Assert.False(content.Find("Front").gameObject.activeSelf);
		Assert.Equal(0f, card.transform.localPosition.z);
		Flip(card, CardState.Front);
		Assert.True(content.Find("Front").gameObject.activeSelf);

		Player.Key(KeyCode.Escape);
		Assert.True(FramesUntil(() => card.FlipAnimation.State == CardState.None && UIManager.CurrentState == "CarouselMenu" && !UIManager.Transitioning));
		// Unity's overloaded equality treats a destroyed object as null, so this checks the
		// content's destruction even though the C# reference remains.
		Assert.True(content == null);
		Assert.True(FramesUntil(() => Ids(CardColumnType.Discover).Length == 6, 300));

		// The back key while a card still opens closes it once it is open.
		card = Element(CardColumnType.Discover, 101);
		Click(CardPath(CardColumnType.Discover, 101) + "/Header");
		// It opens once its content has loaded: the flip starts with its image there.
		Assert.True(FramesUntil(() => card.FlipAnimation.LastStateTransition == CardState.Front));
		Assert.NotNull(card.ContentController.transform.Find("ContentARCard(Clone)/Front/Image").GetComponent<UITexture>().mainTexture);
		// Escape is sent mid-flip, once the content's height ratio has started to grow.
		Assert.True(FramesUntil(() => card.FlipAnimation.IsTransitioning && card.ContentController.currentHeightRatio > 0f));
		Player.Key(KeyCode.Escape);
		Assert.True(FramesUntil(() => card.FlipAnimation.State == CardState.None && UIManager.CurrentState == "CarouselMenu" && Ids(CardColumnType.Discover).Length == 6, 300));
	}

	[Fact]
	public void SubMenuButtonsFollowTheCardTypeAndSide()
	{
		ApplicationManager app = StartCarousel();
		CardElement ar = Open(CardColumnType.Discover, 101);
		Assert.Equal(new[] { "d Share" }, Buttons(ar));
		string shared = Output(() => Click(CardPath(CardColumnType.Discover, 101) + "/Sub Buttons/d Share"));
		Assert.Contains("Application.OpenURL: ", shared);
		// Compared in lower case so that either escape case, %2f or %2F, matches.
		Assert.Contains("share%2f101", shared.ToLowerInvariant());
		Flip(ar, CardState.Back);
		Assert.Equal(new[] { "d Share", "e AddToFavorites", "h Print" }, Buttons(ar));
		Click(CardPath(CardColumnType.Discover, 101) + "/Sub Buttons/h Print");
		// A print review shows the preview and prints the full image, each mapped to its local
		// download path by IOManager.GetLocalPath.
		Assert.Equal(IOManager.GetLocalPath("http://127.0.0.1:8480/images/preview.png"), ReviewManager.PathToImageFile);
		Assert.Equal(IOManager.GetLocalPath("http://127.0.0.1:8480/images/full.png"), ReviewManager.PrintImageFile);
		// The review of the print comes over the carousel; cancelled, it returns there.
		Assert.True(FramesUntil(() => UIManager.CurrentState == "ShowPrint" && !UIManager.Transitioning, 600));
		Click("Cancel Button");
		Assert.True(FramesUntil(() => UIManager.CurrentState == "CarouselMenu" && !UIManager.Transitioning, 600));
		ar = Open(CardColumnType.Discover, 101);
		Flip(ar, CardState.Back);
		// Into the favourites: the card closes and the others come back.
		Click(CardPath(CardColumnType.Discover, 101) + "/Sub Buttons/e AddToFavorites");
		Assert.True(FramesUntil(() => UIManager.CurrentState == "CarouselMenu" && Ids(CardColumnType.Discover).Length == 5, 600));

		// Clicking the Offers column turns the spinner to that list before opening a card in it.
		Click("Element Root/CarouselMenu(Clone)/Spinner/2 Spawner Offers/Card Column(Clone)/Column");
		CardElement offer = Open(CardColumnType.Offers, 201);
		Assert.Equal(new[] { "d Share" }, Buttons(offer));
		Flip(offer, CardState.Back);
		Assert.Equal(new[] { "b TermsAndConditions", "c Code", "d Share", "h Print", "i Expires", "j Redemption" }, Buttons(offer));
		string offerPath = CardPath(CardColumnType.Offers, 201) + "/Sub Buttons/";
		Assert.Equal("Code PARK10", GameObject.Find(offerPath + "c Code/Label").GetComponent<UILabel>().text);
		// The expected text uses DateTime's current-culture ToString, the same conversion the
		// label gets from string concatenation.
		Assert.Equal("Expires " + new DateTime(2030, 1, 31), GameObject.Find(offerPath + "i Expires/Label").GetComponent<UILabel>().text);
		Assert.Contains("Application.OpenURL: http://127.0.0.1:8480/terms/201", Output(() => Click(offerPath + "b TermsAndConditions")));
		Assert.Contains("Application.OpenURL: http://127.0.0.1:8480/redeem/201", Output(() => Click(offerPath + "j Redemption")));
		Player.Key(KeyCode.Escape);
		Assert.True(FramesUntil(() => UIManager.CurrentState == "CarouselMenu" && Ids(CardColumnType.Offers).Length == 2, 600));

		// The mission's linked cards: a favourite one by its title, the others locked; the favourite opens in Favorites.
		Click("Element Root/CarouselMenu(Clone)/Spinner/0 Spawner Discover/Card Column(Clone)/Column");
		CardElement mission = Open(CardColumnType.Discover, 104);
		// The mission's linked cards appear as buttons named by ID, beside Share and Scan.
		Assert.Equal(new[] { "101", "102", "d Share", "n Scan" }, Buttons(mission));
		string missionPath = CardPath(CardColumnType.Discover, 104) + "/Sub Buttons/";
		Assert.Equal("Statue in 4D", GameObject.Find(missionPath + "101/Label").GetComponent<UILabel>().text);
		Assert.Equal("Locked", GameObject.Find(missionPath + "102/Label").GetComponent<UILabel>().text);
		Click(missionPath + "101");
		Assert.True(FramesUntil(() => Element(CardColumnType.Favorites, 101) != null && Element(CardColumnType.Favorites, 101).FlipAnimation.State == CardState.Front && Settled(Element(CardColumnType.Favorites, 101)), 600));
		// Opening a linked favourite also records Favorites as the carousel's starting column.
		Assert.Equal(CardColumnType.Favorites, ElementSpawner.startingCardColumn);

		Player.Key(KeyCode.Escape);
		Assert.True(FramesUntil(() => UIManager.CurrentState == "CarouselMenu" && !UIManager.Transitioning, 600));
		Click("Element Root/CarouselMenu(Clone)/Spinner/0 Spawner Discover/Card Column(Clone)/Column");
		mission = Open(CardColumnType.Discover, 104);
		Click(missionPath + "n Scan");
		Assert.True(FramesUntil(() => app.State == ApplicationManager.ApplicationState.AR, 300));
	}

	[Fact]
	public void FavouriteMovesFromDiscoverToFavoritesIsKeptAcrossARestartAndGoesBack()
	{
		StartCarousel();
		string empty = Lists + "1 Favorites/Offset/Scroll View/Table/Empty Card/Elements";
		Assert.True(FramesUntil(() => GameObject.Find(empty) != null && GameObject.Find(empty).GetComponent<UIWidget>().alpha == 1f, 120));
		Assert.Equal("You have no favorites yet.", GameObject.Find(empty).GetComponent<UILabel>().text);

		CardElement card = Open(CardColumnType.Discover, 102);
		Flip(card, CardState.Back);
		Click(CardPath(CardColumnType.Discover, 102) + "/Sub Buttons/e AddToFavorites");
		// The opened element is destroyed once it moves, and 102 then appears only in Favorites.
		Assert.True(FramesUntil(() => card == null && Ids(CardColumnType.Favorites).SequenceEqual(new[] { 102 }) && Ids(CardColumnType.Discover).Length == 5, 600));
		Assert.DoesNotContain(102, Ids(CardColumnType.Discover));
		Assert.True(FramesUntil(() => GameObject.Find(empty) == null, 120));

		// A quit and relaunch checks that the favourite is read back from storage rather than kept
		// in memory.
		Player.Quit();
		Launch();
		StartCarousel();
		Assert.True(FramesUntil(() => Ids(CardColumnType.Favorites).Length == 1 && Ids(CardColumnType.Discover).Length == 5, 600));
		// The reloaded favourite is a GeneralCard titled "Welcome".
		Assert.Equal("Welcome", CardManager.favorites.cards.Single().Title);
		Assert.IsType<GeneralCard>(CardManager.favorites.cards.Single());

		Click("Element Root/CarouselMenu(Clone)/Spinner/1 Spawner Favorites/Card Column(Clone)/Column");
		card = Open(CardColumnType.Favorites, 102);
		Flip(card, CardState.Back);
		Assert.Equal(new[] { "101", "f DeleteFromFavorites" }, Buttons(card));
		Click(CardPath(CardColumnType.Favorites, 102) + "/Sub Buttons/f DeleteFromFavorites");
		Assert.True(FramesUntil(() => Ids(CardColumnType.Favorites).Length == 0 && Ids(CardColumnType.Discover).Contains(102), 600));
		Assert.True(FramesUntil(() => GameObject.Find(empty) != null, 120));
	}

	[Fact]
	public void VideoThumbnailPlaysYoutubeThenVimeoThenTheMovie()
	{
		StartCarousel();
		// expected[i] pairs with ids[i]: 103 opens YouTube, 105 opens Vimeo, and 106 plays a
		// server movie through Handheld.PlayFullScreenMovie. Each entry is matched as a substring
		// of the logged line.
		string[] expected = { "http://www.youtube.com/watch?v=walk42", "http://vimeo.com/2222", "Handheld.PlayFullScreenMovie(http://127.0.0.1:8480/videos/night.mp4" };
		int[] ids = { 103, 105, 106 };
		for (int i = 0; i < ids.Length; i++)
		{
			CardElement card = Open(CardColumnType.Discover, ids[i]);
			string output = Output(() => Click(CardPath(CardColumnType.Discover, ids[i]) + "/Content/ContentVideoCard(Clone)/Front/Image"));
			Assert.Contains(expected[i], output);
			Player.Key(KeyCode.Escape);
			// All six cards must be back in Discover before the next card can be opened.
			Assert.True(FramesUntil(() => UIManager.CurrentState == "CarouselMenu" && Ids(CardColumnType.Discover).Length == 6, 600));
		}
	}
}
