/*
 * When fired, asks the inherited handler to switch to the chosen chapter, logging an error if
 * there is no handler.
 */
using UnityEngine;

public abstract class ChangeChapterReactorImpl : FireReactorBase
{
    [Range(1, 8)]
    public int chapterNumber = 1;

    public override void Fire()
    {
        if (handler != null)
        {
            // Subtracts one from the 1-to-8 Inspector value, so chapter 3 is passed as 2.
            handler.ChangeChapter(chapterNumber - 1);
        }
        else
        {
            Debug.LogError("Null experience handler in redirect");
        }
    }
}
