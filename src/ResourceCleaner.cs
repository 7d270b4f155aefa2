/*
 * Unloads unused assets and then forces a garbage collection on the main thread, with at most one
 * job running at a time.
 */
using System.Collections;
using UnityEngine;


public static class ResourceCleaner
{
    private static IEnumerator runCleanJobTask;

    public static void Clean()
    {
        // Goes through Loom's main-thread queue, since the coroutine below is started on the main
        // thread.
        Loom.QueueOnMainThread(StartCleanJob);
    }

    private static void StartCleanJob()
    {
        // A new request stops a pending job and starts over, so the wait restarts.
        if (runCleanJobTask != null)
            Loom.Current.StopCoroutine(runCleanJobTask);

        runCleanJobTask = RunCleanJob();
        Loom.Current.StartCoroutine(runCleanJobTask);
    }

    private static IEnumerator RunCleanJob()
    {
        // Waits for two end-of-frame points before unloading.
        for (int i = 0; i < 2; i++)
            yield return new WaitForEndOfFrame();

        AsyncOperation asyncUnloadJob = Resources.UnloadUnusedAssets();
        yield return asyncUnloadJob;

        System.GC.Collect();

        runCleanJobTask = null;
    }
}
