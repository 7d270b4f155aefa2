// The results that native dialogs and views send back to the app. Each takes the one string
// the plugin sends.
public interface IPluginCallbackReceiver
{
	void alertPromptCancelled(string message);

	void webViewClosed(string outsideEventId);

	void mailComposerFinishedWithResult(string result);

	void smsComposerFinishedWithResult(string result);

	// result is a JSON array ["service","eventId"]; an empty service means nothing was shared.
	void sharePanelClosed(string result);
}
