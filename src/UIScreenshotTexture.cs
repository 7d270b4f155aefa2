using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// This class is based on UITexture, and allows for fast switching
/// from displaying the screenshot as the main view.
/// </summary>
public class UIScreenshotTexture : UITexture
{
	private bool loadingScreenshot = false;

	protected override void OnUpdate() {
		base.OnUpdate();
		// The loading flag stops a second coroutine from starting while the first is still waiting
		// on the file.
		if(mainTexture == null && !loadingScreenshot) {
			loadingScreenshot = true;
			StartCoroutine("LoadScreenshot");
		}
	}

	IEnumerator LoadScreenshot() {
		string path = "file://" + TakeScreenshotReactorImpl.lastScreenshotPath;
		WWW loadScreenshot = new WWW(path);
		yield return loadScreenshot;
		if(String.IsNullOrEmpty(loadScreenshot.error)) {
			mainTexture = loadScreenshot.texture;
		} else {
			Debug.LogError("Screenshot loading error " + path + " " + loadScreenshot.error);
			// Set it to a grey blob
			mainTexture = new Texture2D(100, 100);
		}
		loadingScreenshot = false;
	}
}
