/*
 * Tests the IOManager download cache against a local content server started by
 * ContentServer.Ensure. Downloaded files go into a downloads folder under the application cache
 * path and are recorded in manifest.json beside it. Cached and Manifest read that state back.
 * Download and Get turn the callback API into blocking calls by running frames until the callback
 * comes. SilentHost opens a loopback port that takes connections and never replies, which gives
 * downloads that keep running for the cancel and offline tests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UI.Cards;
using UnityEngine;
using Xunit;

// Download and cache: IOManager against the server stand-in, as the app calls it.
public class DownloadCacheTests : PlayerTest
{
	/// <summary>
	/// This is the base URL of the served files, and tests append a file name to it.
	/// </summary>
	const string Files = "http://127.0.0.1:8480/files/";

	public DownloadCacheTests()
	{
		ContentServer.Ensure();
	}

	static string Cached(string name)
	{
		// A cached copy is stored under the URL's file name inside downloads, so Files + "a.txt"
		// maps to downloads/a.txt.
		return Path.Combine(Utilities.DeviceData.ApplicationCachePath, "downloads", name);
	}

	static string Manifest()
	{
		string path = Path.Combine(Utilities.DeviceData.ApplicationCachePath, "manifest.json");
		// A missing manifest reads as "", so the check after ClearCache passes whether the file
		// was emptied or removed.
		return File.Exists(path) ? File.ReadAllText(path) : "";
	}

	// Downloads a batch and runs frames until its callback; returns the error it gave.
	static string Download(params string[] urls)
	{
		bool done = false;
		// error starts as "unset" so that a null error, which means success, can be told apart
		// from no callback at all. After 600 frames without a callback, the assert fails.
		string error = "unset";
		IOManager.Download(urls, (requested, e) => { done = true; error = e; });
		Assert.True(FramesUntil(() => done, 600));
		return error;
	}

	static T Get<T>(Action<IOManager.AssetReturned<T>> get)
	{
		bool done = false;
		T result = default(T);
		get((data, url, error) => { Assert.Null(error); result = data; done = true; });
		// The callback asserts that its error is null, so any load error fails the test right
		// there.
		Assert.True(FramesUntil(() => done, 600));
		return result;
	}

	// A host that takes connections and never answers: downloads to it stay running.
	static string SilentHost(out TcpListener listener)
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint. Nothing
		// accepts or replies on it, so requests wait until they are cancelled, and callers must
		// call Stop.
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/slow.txt";
	}

	[Fact]
	public void BatchLandsInTheCacheAndCallsBackOnce()
	{
		StartApp();
		int calls = 0;
		string error = "unset";
		IOManager.Download(new[] { Files + "a.txt", Files + "b.json" }, (requested, e) => { calls++; error = e; });
		// The test waits for the first callback and then runs five more frames. calls must still
		// be 1, so a batch of two files calls back only once.
		Assert.True(FramesUntil(() => calls > 0, 600));
		Frames(5);
		Assert.Equal(1, calls);
		Assert.Null(error);
		Assert.Equal("first file\n", File.ReadAllText(Cached("a.txt")));
		Assert.Contains(Files + "b.json", Manifest());

		// One missing file fails the whole batch with a 404 in its error, and that file's URL is
		// not added to the manifest.
		Assert.Contains("404", Download(Files + "a.txt", Files + "missing.txt"));
		Assert.DoesNotContain("missing.txt", Manifest());
	}

	[Fact]
	public void CancelStopsARunningBatch()
	{
		StartApp();
		TcpListener listener;
		string slow = SilentHost(out listener);
		try
		{
			int calls = 0;
			string error = null;
			IORequestsHandler batch = IOManager.Download(new[] { slow }, (requested, e) => { calls++; error = e; });
			Frames(5);
			// The cancel comes five frames in, while the request still waits. The callback then
			// runs once with the CANCELED key, and nothing reaches the disk or the manifest.
			batch.Cancel();
			Frames(10);
			Assert.Equal(1, calls);
			Assert.Equal(GlobalDataKeys.IO.CANCELED, error);
			Assert.False(File.Exists(Cached("slow.txt")));
			Assert.DoesNotContain("slow.txt", Manifest());
		}
		finally
		{
			listener.Stop();
		}
	}

	[Fact]
	public void SecondRunRevalidatesTheCachedCopies()
	{
		string changing = Path.Combine(ContentServer.Content, "files", "changing.txt");
		File.WriteAllText(changing, "version 1");
		StartApp();
		Assert.Null(Download(Files + "a.txt", Files + "changing.txt"));

		// The next start on the same data folder: the same copies, marked to tell them from a fetch.
		Player.Quit();
		Player.Init(AppContext.BaseDirectory, DataFolder);
		File.AppendAllText(Cached("a.txt"), "kept");
		File.AppendAllText(Cached("changing.txt"), "kept");
		File.WriteAllText(changing, "version 2");
		StartApp();
		Assert.Null(Download(Files + "a.txt", Files + "changing.txt"));
		// a.txt still ends with kept, so its cached copy was reused. changing.txt, which changed
		// on the server, reads as version 2.
		Assert.Equal("first file\nkept", File.ReadAllText(Cached("a.txt")));
		Assert.Equal("version 2", Get<string>(cb => IOManager.GetText(Files + "changing.txt", cb)));
	}

	[Fact]
	public void ClearCacheEmptiesItAndEvictionKeepsItUnderTheLimit()
	{
		ApplicationManager app = StartApp();
		// a.txt (11 bytes) and b.json (8) are over 15 bytes when wide.png comes: the oldest goes.
		new IOData(15, 400, 1000).Create(app);
		Assert.Null(Download(Files + "a.txt"));
		Assert.Null(Download(Files + "b.json"));
		Assert.Null(Download(Files + "wide.png"));
		string manifest = Manifest();
		Assert.DoesNotContain("a.txt", manifest);
		Assert.Contains("b.json", manifest);
		// The manifest and the disk agree after the eviction: a.txt is gone from both, and b.json
		// is still listed.
		Assert.False(File.Exists(Cached("a.txt")));

		IOManager.ClearCache();
		Assert.Equal("", Manifest());
		// Cached("x") is only used to name the downloads folder, which holds no files after
		// ClearCache.
		Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(Cached("x"))));
	}

	[Fact]
	public void CachedFilesReadAsTextBytesTextureAndAudio()
	{
		StartApp();
		Assert.Null(Download(Files + "a.txt", Files + "wide.png", Files + "beep.wav"));
		Assert.Equal("first file\n", Get<string>(cb => IOManager.GetText(Files + "a.txt", cb)));
		Assert.Equal(11, Get<byte[]>(cb => IOManager.GetBytes(Files + "a.txt", cb)).Length);
		// The third argument caps the texture size. 16 scales wide.png down to 16 by 8, keeping
		// its 2:1 shape, while 1024 leaves its full width of 64.
		Texture2D texture = Get<Texture2D>(cb => IOManager.GetTexture(Files + "wide.png", cb, 16));
		Assert.Equal(16, texture.width);
		Assert.Equal(8, texture.height);
		Assert.Equal(64, Get<Texture2D>(cb => IOManager.GetTexture(Files + "wide.png", cb, 1024)).width);
		// The clip length is compared to three decimal places.
		Assert.Equal(0.5f, Get<AudioClip>(cb => IOManager.GetAudioClip(Files + "beep.wav", cb)).length, 3);
	}

	[Fact]
	public void AssetBundleIsDecompressedLoadedAndHandedBack()
	{
		StartApp();
		string url = "http://127.0.0.1:8480/bundles/cube.unity3d";
		Assert.Null(Download(url));
		// The first load decompresses the bundle and marks DECOMPRESSED in the manifest. No file
		// remains under the bundle's own name.
		var bundle = (GameObject)Get<UnityEngine.Object>(cb => IOManager.GetAssetBundle(url, cb, false));
		Assert.Equal("Bundle Cube", bundle.name);
		Assert.Contains("DECOMPRESSED", Manifest());
		Assert.False(File.Exists(Cached("cube.unity3d")));
		// Flagged: loads straight from the decompressed copy.
		Assert.Equal("Bundle Cube", Get<UnityEngine.Object>(cb => IOManager.GetAssetBundle(url, cb, false)).name);
	}

	[Fact]
	public void BundleThatIsNotLzmaReportsAnErrorAndLeavesNoFile()
	{
		StartApp();
		Assert.Null(Download(Files + "wide.png"));
		string error = null;
		// wide.png is not an LZMA bundle. The error mentions the decompressed file, and neither
		// wide1.png nor a DECOMPRESSED mark is left behind.
		IOManager.GetAssetBundle(Files + "wide.png", (asset, u, e) => error = e, false);
		Assert.True(FramesUntil(() => error != null, 600));
		Assert.Contains("decompressed file", error);
		Assert.False(File.Exists(Cached("wide1.png")));
		Assert.DoesNotContain("DECOMPRESSED", Manifest());
	}

	[Fact]
	public void ServerJsonArrivesAsTargetsCardsAndConfiguration()
	{
		ApplicationManager app = StartApp();
		Target target = Get<Target>(cb => IOManager.DownloadTarget("T1", cb));
		Assert.Equal("T1", target.TargetID);
		// A target fetched this way is not recorded in the manifest. With postTargetRequests set,
		// the same id answers with ContentID 538.
		Assert.DoesNotContain("vws_target/T1", Manifest());
		new IOData { postTargetRequests = true }.Create(app);
		Assert.Equal("538", Get<Target>(cb => IOManager.DownloadTarget("T1", cb)).ContentID);
		string missing = null;
		IOManager.DownloadTarget("T404", (t, url, error) => missing = error);
		Assert.True(FramesUntil(() => missing != null, 600));
		Assert.Contains("404", missing);

		Assert.Equal("Card seven", Get<CardBase>(cb => IOManager.DownloadCard(7, cb)).Title);
		// A count of 2 gives two cards, and the second one is an ARCard.
		CardBase[] stream = Get<CardBase[]>(cb => IOManager.GetCardStream(cb, 2));
		Assert.Equal(2, stream.Length);
		Assert.IsType<ARCard>(stream[1]);
		Configuration config = Get<Configuration>(cb => IOManager.DownloadConfiguration(cb));
		Assert.Equal(ApplicationManager.ApplicationState.Menu, config.defaultState);

		string local = Get<string>(cb => IOManager.LocalLoad(Path.Combine(Application.streamingAssetsPath, "identity.json"), (path, error) => cb(path, null, error)));
		Assert.StartsWith("file://" + Application.temporaryCachePath, local);
		Assert.Contains("BaseRequestURL", File.ReadAllText(local.Substring("file://".Length)));
	}

	[Fact]
	public void FirstRunPreCachesByDeviceModelAndGoingOfflineCancels()
	{
		ApplicationManager app = StartApp();
		string bundle = "http://127.0.0.1:8480/bundles/cube.unity3d";
		// Each device pattern pairs with the URL list at the same index. Only the bundle is
		// fetched, so the device model matches ^P and not ^iPhone.
		new IOData { initialCacheDevicePatterns = new[] { "^iPhone", "^P" }, initialCacheDeviceURLs = new[] { new[] { Files + "a.txt" }, new[] { bundle } } }.Create(app);
		IOManager.EvaluateInitialCacheRequests();
		Assert.True(FramesUntil(() => Manifest().Contains("DECOMPRESSED"), 600));
		Assert.DoesNotContain("a.txt", Manifest());

		TcpListener listener;
		string slow = SilentHost(out listener);
		try
		{
			string error = null;
			IOManager.Download(new[] { slow }, (requested, e) => error = e);
			Frames(5);
			// Setting NETWORK_REACHABILITY to NotReachable must end the running download with
			// CANCELED within 100 frames. The finally block clears the variable and stops the
			// listener.
			Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", "NotReachable");
			Assert.True(FramesUntil(() => error != null, 100));
			Assert.Equal(GlobalDataKeys.IO.CANCELED, error);
		}
		finally
		{
			Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", null);
			listener.Stop();
		}
	}

	[Fact]
	public void ScreenshotUploadAnswersTheShareUrl()
	{
		StartApp();
		string shot = Path.Combine(DataFolder, "shot.png");
		File.Copy(Path.Combine(ContentServer.Content, "files", "wide.png"), shot);
		string shareUrl = null, imageUrl = null, error = "unset";
		// The values 1, 538 and x1 travel with the upload. 538 comes back as content_id in the
		// JSON stored beside the image.
		IOManager.UploadScreenshotAtPath((s, i, e) => { shareUrl = s; imageUrl = i; error = e; }, shot, "1", "538", "x1");
		Assert.True(FramesUntil(() => error != "unset", 600));
		Assert.Null(error);
		Assert.StartsWith("http://127.0.0.1:8480/screenshots/", shareUrl);
		// The id is the last path segment of the share URL, and the image URL is the share URL
		// with .png appended.
		string id = shareUrl.Substring(shareUrl.LastIndexOf('/') + 1);
		Assert.Equal(shareUrl + ".png", imageUrl);
		Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(Path.Combine(ContentServer.Content, "screenshots", id + ".png")));
		Assert.Contains("\"content_id\": \"538\"", File.ReadAllText(Path.Combine(ContentServer.Content, "screenshots", id + ".json")));

		// For a file that does not exist, the callback receives ERROR before the call returns,
		// without any frame being run.
		IOManager.UploadScreenshotAtPath((s, i, e) => error = e, Path.Combine(DataFolder, "none.png"));
		Assert.Equal("ERROR", error);
	}
}
