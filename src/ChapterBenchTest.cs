/*
 * Switches which child "Chapter" object is active. Setting CurrentChapter to 2 deactivates the
 * child named "Chapter1" and activates "Chapter2". Setting the current value again does nothing,
 * and a missing child is skipped silently.
 */
using UnityEngine;

public class ChapterBenchTest : MonoBehaviour {
    public int numChapters = 2;
    private int currentChapter = 1;

    public int CurrentChapter {
        get { return currentChapter; }
        set { UpdateCurrentChapter(value); }
    }

    private void UpdateCurrentChapter(int value) {
        if(currentChapter == value) {
            return;
        }

        SetChapterActive(currentChapter, false);
        SetChapterActive(value, true);
        currentChapter = value;
    }

    private void SetChapterActive(int i, bool active) {
        string chapterName = "Chapter" + i;
        Transform chapter = transform.FindChild(chapterName);
        
        if(chapter != null) {
            chapter.gameObject.SetActive(active);
        }
    }
}
