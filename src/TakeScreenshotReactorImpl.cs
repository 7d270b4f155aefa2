using UnityEngine;
using UI.AppMenu.ArMenu;

/// <summary>
/// Takes a screenshot without the GUI, as the AR menu's photo button does. When the file is saved
/// its absolute path becomes lastScreenshotPath, which the share reactor and the screenshot
/// texture read.
/// </summary>
public abstract class TakeScreenshotReactorImpl : FireReactorBase {
	/// <summary>
	/// Null until the first screenshot has been saved.
	/// </summary>
	public static string lastScreenshotPath { get; private set; }

	public override void Fire()
	{
		ScreenShotTool.TakeScreenShot(true, ScreenshotSaved);
	}

	private static void ScreenshotSaved(string filename)
	{
		// The tool reports the file name; the file lies in persistentDataPath.
		lastScreenshotPath = string.Format("{0}/{1}", Application.persistentDataPath, filename);
	}
}
