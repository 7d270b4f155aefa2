/*
 * On click, opens a share panel with a localized subject. It shares url when no image path is set,
 * and otherwise shares the image found at imagePath under the streaming assets folder.
 */
using UnityEngine;
using Utilities;

public class OpenSharePanelButton : MonoBehaviour {
	
	public string url;
	public string imagePath = null; // relative to Application.streamingAssetsPath
	public string message;
	public GlobalDataKeys.ShareType shareType = GlobalDataKeys.ShareType.ALL;
	
	void OnClick() {
		string sharejSubject = Localization.Get(GlobalDataKeys.MessageKeys.SHARE_SUBJECT);
		// A null or empty imagePath selects the URL share.
		if (string.IsNullOrEmpty(imagePath)) {
			Utilities.SharePanels.ShowSharePanelForURL(url, message, sharejSubject, shareType, null, -1, null);
		}
		else {
			Utilities.SharePanels.ShowSharePanelForImage(System.IO.Path.Combine(Utilities.DeviceData.StreamingAssetsPath, imagePath), message, sharejSubject, shareType, null, -1, null);
		}
	}
		
}
