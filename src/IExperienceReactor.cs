// The target side of an experience: navigation between chapters, redirects, web pages and
// sharing.
public interface IExperienceReactor
{
	void Redirect(string redirectUrl, string experienceId);

	void ChangeChapterIndex(int index);

	void Back();

	bool CanGoBack();

	void OpenWebview(string url, string experienceId);

	void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, AExperience experience, bool usingScreenshot);

	bool IsChapterReady(int index);
}
