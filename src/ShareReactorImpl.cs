/*
 * When fired, combines the selected share types into one flag value and opens a share panel. The
 * panel shows the last screenshot when useScreenshot is set, otherwise url.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public abstract class ShareReactorImpl : FireReactorBase, iExperienceHandlerSubscriber {

	public string message;
	public string url;

	public bool useScreenshot;
	public List<GlobalDataKeys.ShareType> shareTypes = new List<GlobalDataKeys.ShareType>();

	public override void Fire ()
	{
		GlobalDataKeys.ShareType types = GlobalDataKeys.ShareType.NONE;
		foreach (GlobalDataKeys.ShareType shareType in shareTypes)
		{
			// Each type is OR-ed in, so duplicates make no difference.
			types |= shareType;
		}

		ExperienceHandler eh = this.handler as ExperienceHandler;

		if (useScreenshot) {
			string path = TakeScreenshotReactorImpl.lastScreenshotPath;

			// If no screenshot has been taken yet, nothing is shown.
			if (!string.IsNullOrEmpty(path))
			{
				Utilities.SharePanels.ShowSharePanelForImage(path, message, "placeholderMessage", types, eh.Experience);
			}
		} else {
			Utilities.SharePanels.ShowSharePanelForURL(url, message, "placeholderMessage", types, eh.Experience);
		}
	}
}
