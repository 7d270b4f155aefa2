using UnityEngine;

// What reactors and behaviour trees ask of the experience they belong to.
public interface IExperienceServicer
{
	void Redirect();

	void ChangeChapter(int index);

	void OpenWebview(string url);

	void PlayFullScreenMovie(string videoUrl);

	void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, bool usingScreenshot);

	string GetVideoUrlByIndex(int index);

	string GetTargetID();

	GameObject GetTarget();

	void GatherSubscribers();

	void ShowUI(GameObject[] panels);

	void AddToFavorites();

	bool CheckIfInFavorites();
}
