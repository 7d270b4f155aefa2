/*
 * Implements the experience service requests: most calls only log their arguments, the ID getters
 * return fixed strings and -1, and GetTarget returns this object. On Start and after each chapter
 * change, it finds every BehaviorTreeBase in the scene and hands itself to those that implement
 * the subscriber interface.
 */
using UnityEngine;

public class ToolkitExperienceHandler : MonoBehaviour, IExperienceServicer {

    public void Redirect() {
        Debug.Log("Redirect called");
    }

    public void ChangeChapter(int index) {
        Debug.Log("Change Chapter to " + index);
        var chapterBench = FindObjectOfType<ChapterBenchTest>();
        if(chapterBench != null) {
            // Chapters here count from 1, so index 0 selects chapter 1; subscribers are gathered
            // again after the change.
            chapterBench.CurrentChapter = index + 1;
            GatherSubscribers();
        }
    }

    public void Back() {
        Debug.Log("Back called");
    }

    public void OpenWebview(string url) {
        Debug.Log("Open Webview url = " + url);
    }

    public void PlayFullScreenMovie(string videoUrl)
    {
        if (!string.IsNullOrEmpty(videoUrl)) {
            Debug.Log(string.Format("Open video URL in fullscreen - {0}", videoUrl));
        }
        else {
            // An empty URL logs this error as well as a null one.
            Debug.LogError("video URL is null");
        }
    }

    public void ShowSharePanel(string urlOrPath, string message, string subject, GlobalDataKeys.ShareType shareType, bool usingScreenshot) {
        Debug.Log(string.Format("ShowSharePanel urlOrPath = {0}, message = {1}, subject = {2}, shareType = {3}, usingScreenshot = {4}", urlOrPath, message, subject, shareType.ToString(), usingScreenshot));
    }

    public int GetCardID()
    {
        return -1;
    }

    public string GetVideoUrlByIndex(int index)
    {
        return "videoUrl";
    }

    public string GetTargetID()
    {
        return "targetID";
    }

    public string GetExperienceID()
    {
        return "experienceID";
    }

    public string GetContentID()
    {
        return "contentID";
    }

    public string GetProjectID()
    {
        return "projectID";
    }

    public GameObject GetTarget()
    {
        return gameObject;
    }

    public void GatherSubscribers () {
        BehaviorTreeBase[] subscribers = FindObjectsOfType<BehaviorTreeBase>();
        foreach(var subscriber in subscribers) {
            // Only objects that also implement iExperienceHandlerSubscriber receive the handler;
            // others are skipped.
            if(subscriber != null && subscriber is iExperienceHandlerSubscriber) {
                (subscriber as iExperienceHandlerSubscriber).SetExperienceHandler (this);
            }
        }
    }

    void Start () {
        GatherSubscribers ();
    }

    public void ShowUI(GameObject[] panels) {
        View view = View.FromObjects(panels);
        // Shows the panels at once, using the Immediate intent, under the root named here.
        ViewTransition.Prepare(view, ViewTransition.Intent.Immediate, "Experience UI Root").Play(false);
    }

    public void AddToFavorites() {
        Debug.Log("Add to favorites");
    }

    public bool CheckIfInFavorites() {
        Debug.Log("Check if the experience card is in favorites. Returning false");
        return false;
    }
}
